/*
 * Drives the story menu and the two route-selection screens, with sceneName choosing which one
 * this instance serves. Awake calls StatusUpdate, which fills the labels from the static
 * NBPTMainSystem state and then calls CheckAttention. CheckAttention shows either each route
 * button or its gem-replenish button, and stores the scenario IDs of the next happy and normal
 * scenarios. Button handlers start StartNextStoryCoroutine, which may ask to confirm a reread,
 * post the chosen scenario to the server, or redirect to route selection. When the gauge is short
 * it opens the purchase or replenish canvas through PurchaseOrReplenish; otherwise it loads the
 * Main scene. Update keeps the gauge bar in step with NBPTMainSystem.storyGauge.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoryManager : MonoBehaviour {

    /// <summary>
    /// Selects which screen this instance serves; StatusUpdate, CheckAttention, PurchaseOrReplenish
    /// and StartNextStoryCoroutine all branch on it.
    /// </summary>
    public enum SceneName {
        Story,
        StorySelectRoute,
        StorySelectEnd
    }


    [SerializeField]
    public SceneName sceneName;

    public ChangeSceneAsync changeSceneAsync;

    /// <summary>
    /// Bar whose value is set to the gauge fraction; while it is null, Update does nothing.
    /// </summary>
    public GaugeMaskScript StoryGauge_GaugeMaskScript;

    public Text nextStoryText;
    public Text RemainingStoryTicketsText;
    public Text UseStoryTicketsText;

    /// <summary>
    /// Each route button has a gem-replenish counterpart; for each pair it evaluates,
    /// CheckAttention shows one and hides the other.
    /// </summary>
    public Button happyRouteButton;
    public Button replenishWithGemsButton;
    public Button normalRouteButton;
    public Button replenishWithGemsButton_NORMAL;

    public Text requiredValueHappyText;
    public Text currentValueText;
    public Text requiredValueNormalText;

    public GameObject PurchaseGemsCanvas;
    public GameObject ReplenishCanvas;

    public GameObject IncreasedAffection;

    /// <summary>
    /// Set only in CheckAttention's StorySelectEnd branch and read when StartNextStoryCoroutine
    /// posts the chosen route, so StatusUpdate must have run first, which Awake ensures.
    /// </summary>
    string happyScenarioID;
    string normalScenarioID;

	/// <summary>
	/// Last gauge value drawn; starting at -1 makes the first Update redraw for any non-negative
	/// gauge.
	/// </summary>
	private int prevGauge = -1;

	/// <summary>
	/// Labels and buttons are filled before the first frame. The affection popup flag is cleared
	/// before spawning, so each raise of the flag yields one popup, placed at the origin with the
	/// prefab's own rotation.
	/// </summary>
	void Awake() {
        StatusUpdate();

        if (NBPTMainSystem.isShowAffectionPOP) {
            NBPTMainSystem.isShowAffectionPOP = false;
            GameObject popObj = Instantiate(IncreasedAffection, new Vector3(0, 0, 0), IncreasedAffection.transform.rotation);
        }
	}

    void Start () {
   
	}

	/// <summary>
	/// Redraws only when the shared gauge value differs from the last drawn one, so the fraction is
	/// not recomputed every frame.
	/// </summary>
	void Update() {
		if(StoryGauge_GaugeMaskScript != null && NBPTMainSystem.storyGauge != prevGauge) {
			StoryGaugeUpdate();
		}
	}

    /// <summary>
    /// Decides per route whether the player has the required story points: if so the route button
    /// is shown, otherwise the replenish button. Example: required 30 and current 25 hides the
    /// route button and shows replenish. In StorySelectEnd a scenarioFinish with more than one next
    /// scenario is the source unless checkUserStatus is true; otherwise the selected character's
    /// own nextScenarios are used. Returns early when the happy-route or replenish button is
    /// unassigned.
    /// </summary>
    void CheckAttention(bool checkUserStatus = false) {

		if(happyRouteButton == null || replenishWithGemsButton == null)
			return;

		switch(sceneName) {
			case StoryManager.SceneName.StorySelectRoute:

				// Happy route compares against route2's requirement, normal route against
				// route1's.
				if(NBPTMainSystem.scenarioStart.route2RequiredStoryPoint <= NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].currentStoryPoint) {
					happyRouteButton.gameObject.SetActive(true);
					replenishWithGemsButton.gameObject.SetActive(false);
				} else {
					happyRouteButton.gameObject.SetActive(false);
					replenishWithGemsButton.gameObject.SetActive(true);
				}
				if(NBPTMainSystem.scenarioStart.route1RequiredStoryPoint <= NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].currentStoryPoint) {
					normalRouteButton.gameObject.SetActive(true);
					replenishWithGemsButton_NORMAL.gameObject.SetActive(false);
				} else {
					normalRouteButton.gameObject.SetActive(false);
					replenishWithGemsButton_NORMAL.gameObject.SetActive(true);
				}
				break;
			case StoryManager.SceneName.StorySelectEnd:

				// Entries with stage 100 set the happy-route widgets and ID, entries with stage
				// 200 the normal-route ones; other stages are ignored, and a later entry with the
				// same stage overwrites an earlier one.
				if(!checkUserStatus && NBPTMainSystem.scenarioFinish != null && NBPTMainSystem.scenarioFinish.nextScenarios.Length > 1) {
					for(int i = 0; i < NBPTMainSystem.scenarioFinish.nextScenarios.Length; i++) {
						switch(NBPTMainSystem.scenarioFinish.nextScenarios[i].stage) {
							case 100:
								happyScenarioID = NBPTMainSystem.scenarioFinish.nextScenarios[i].scenarioID;
								if(NBPTMainSystem.scenarioFinish.nextScenarios[i].route1RequiredStoryPoint <= NBPTMainSystem.scenarioFinish.currentStoryPoint) {
									happyRouteButton.gameObject.SetActive(true);
									replenishWithGemsButton.gameObject.SetActive(false);
								} else {
									happyRouteButton.gameObject.SetActive(false);
									replenishWithGemsButton.gameObject.SetActive(true);
								}
								break;
							case 200:
								normalScenarioID = NBPTMainSystem.scenarioFinish.nextScenarios[i].scenarioID;
								if(NBPTMainSystem.scenarioFinish.nextScenarios[i].route1RequiredStoryPoint <= NBPTMainSystem.scenarioFinish.currentStoryPoint) {
									normalRouteButton.gameObject.SetActive(true);
									replenishWithGemsButton_NORMAL.gameObject.SetActive(false);
								} else {
									normalRouteButton.gameObject.SetActive(false);
									replenishWithGemsButton_NORMAL.gameObject.SetActive(true);
								}
								break;
						}
					}
				} else {
					// Same stage mapping, read from the character's saved status; taken when
					// checkUserStatus is true or no multi-entry scenarioFinish exists.
					for(int i = 0; i < NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].nextScenarios.Length; i++) {
						switch(NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].nextScenarios[i].stage) {
							case 100:
								happyScenarioID = NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].nextScenarios[i].scenarioID;
								if(NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].nextScenarios[i].route1RequiredStoryPoint <= NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].currentStoryPoint) {
									happyRouteButton.gameObject.SetActive(true);
									replenishWithGemsButton.gameObject.SetActive(false);
								} else {
									happyRouteButton.gameObject.SetActive(false);
									replenishWithGemsButton.gameObject.SetActive(true);
								}
								break;
							case 200:
								normalScenarioID = NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].nextScenarios[i].scenarioID;
								if(NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].nextScenarios[i].route1RequiredStoryPoint <= NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].currentStoryPoint) {
									normalRouteButton.gameObject.SetActive(true);
									replenishWithGemsButton_NORMAL.gameObject.SetActive(false);
								} else {
									normalRouteButton.gameObject.SetActive(false);
									replenishWithGemsButton_NORMAL.gameObject.SetActive(true);
								}
								break;
						}
					}
				}
				break;

		}
    }


    /// <summary>
    /// Entry for the plain next-story button; route defaults to 1 and routeSelected to false, so
    /// the redirect to route selection can still happen.
    /// </summary>
    public void StartNextStory() {
        StartCoroutine(StartNextStoryCoroutine());
    }

    /// <summary>
    /// Entry for a route button; routeSelected true skips the redirect back to the route-selection
    /// scene.
    /// </summary>
    public void StartNextStorySelectedRoute(int route) {
        StartCoroutine(StartNextStoryCoroutine(route, true));
    }

    /// <summary>
    /// Runs in order: optional reread confirmation, input lock, server start request in
    /// StorySelectEnd, redirect to route selection, gauge check, then route choice and loading
    /// Main. Failure paths that stay on this screen re-enable the event system before stopping.
    /// </summary>
    IEnumerator StartNextStoryCoroutine(int route = 1, bool routeSelected = false) {
        // No next scenario makes the player confirm a reread; answering no stops before anything
        // is changed.
        if(NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].nextScenarios == null || NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].nextScenarios.Length == 0) {
            yield return FileManager.myDialog.ShowDialogYESNO(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.whenRereadingTheStoryFromTheBeginningOnlyAffectionIsReset));
			if(!FileManager.myDialog.GetReturnYESNO())
                yield break;
        }

        // Disabling the event system blocks further taps while requests and scene loads run.
        NBPTMainSystem.eventSystemObj.SetActive(false);

		IEnumerator coroutine = null;
        if(sceneName == SceneName.StorySelectEnd) {
            WWWForm form = new WWWForm();
            // Route 2 posts the happy scenario ID; route 1 and any other value post the normal
            // one.
            switch(route) {
                case 1:
                    form.AddField("scenarioID", normalScenarioID);
                    break;
                case 2:
                    form.AddField("scenarioID", happyScenarioID);
                    break;
                default:
                    form.AddField("scenarioID", normalScenarioID);
                    break;
            }
			// Config.GetLanguage returns a code such as "_en"; Split('_') yields "" and "en", so
			// index 1 sends "en".
			form.AddField("lang", Config.GetLanguage().Split('_')[1]);
			coroutine = MyWebRequest.Post("user/scenario/start", MyWebRequest.ErrorDialogType.YESNO, form);
			yield return StartCoroutine(coroutine);
			// Once the request coroutine finishes, its last yielded value is read as a bool
			// success flag; false restores input and stays on this screen.
			if(!(bool)coroutine.Current) {
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
        }

        // When a second-route scenario exists and no route was picked yet, the route-selection
        // scene opens instead, with the current scene recorded as the return target.
        if(!routeSelected && NBPTMainSystem.scenarioStart.route2ScenarioData != null && NBPTMainSystem.scenarioStart.route2ScenarioData != string.Empty) {
            changeSceneAsync.SetReturnScene();
            changeSceneAsync.LoadSceneAsync("StorySelectRoute");
            yield break;
        }

        // A gauge below the scenario's required amount opens purchase or replenish; route 0 leaves
        // limitAffection untouched there.
        if(NBPTMainSystem.StoryGaugeGet() < NBPTMainSystem.scenarioStart.requiredTicket.Value) {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            PurchaseOrReplenish(0);
            yield break;
        }

        // Waits one frame before committing the route choice and loading.
        yield return null;

		// StorySelectRoute passes the chosen route on, StorySelectEnd always writes 1, and the
		// Story scene leaves routeChoice as it was.
		switch(sceneName) {
			case SceneName.StorySelectRoute:
				NBPTMainSystem.scenarioStart.routeChoice = route;
				break;
			case SceneName.StorySelectEnd:
				NBPTMainSystem.scenarioStart.routeChoice = 1;
				break;
		}

		changeSceneAsync.LoadSceneAsync("Main");
    }

    /// <summary>
    /// Converts the gauge to a fill fraction and clamps overflow: storyGauge 3 with max 5 gives
    /// 0.6, while 7 with max 5 gives 1.4, clamped to 1. The float cast keeps 3/5 from truncating to
    /// 0.
    /// </summary>
    void StoryGaugeUpdate() {
        StoryGauge_GaugeMaskScript.value = NBPTMainSystem.storyGauge / (float)NBPTMainSystem.storyGaugeMax;

        if(StoryGauge_GaugeMaskScript.value > 1f)
            StoryGauge_GaugeMaskScript.value = 1f;

		// Recording the drawn value stops Update from redrawing until the gauge changes again.
		prevGauge = NBPTMainSystem.storyGauge;
    }

    /// <summary>
    /// With zero coins this opens the gem purchase canvas; otherwise it sets limitAffection to the
    /// target route's required story points and opens the replenish canvas. Route 1 maps to the
    /// normal route (stage 200) and route 2 to the happy route (stage 100). Other routes and the
    /// Story scene leave limitAffection unchanged. Both managers' type is set to Affection first,
    /// whichever canvas opens.
    /// </summary>
    public void PurchaseOrReplenish(int route) {
        PurchaseManager.type = PurchaseManager.Type.Affection;
        ReplenishManager.type = ReplenishManager.Type.Affection;

        if(NBPTMainSystem.userStatus.coin == 0) {
            PurchaseGemsCanvas.SetActive(true);
        } else {
            switch(sceneName) {
                case SceneName.Story:
                    break;
                case SceneName.StorySelectRoute:
                    if (route == 1)
                    {
                        ReplenishManager.limitAffection = (int)NBPTMainSystem.scenarioStart.route1RequiredStoryPoint;
                    }
                    if (route == 2)
                    {
                        ReplenishManager.limitAffection = (int)NBPTMainSystem.scenarioStart.route2RequiredStoryPoint;
                    }
                    
                    break;
                case SceneName.StorySelectEnd:

                    // Same source choice as CheckAttention without checkUserStatus: a multi-entry
                    // scenarioFinish wins over the character's saved status, and the last matching
                    // entry's requirement is kept.
                    if(NBPTMainSystem.scenarioFinish != null && NBPTMainSystem.scenarioFinish.nextScenarios.Length > 1) {
                        if(route == 1) {
                            for(int i = 0; i < NBPTMainSystem.scenarioFinish.nextScenarios.Length; i++) {
                                if(NBPTMainSystem.scenarioFinish.nextScenarios[i].stage == 200) {
                                    ReplenishManager.limitAffection = (int)NBPTMainSystem.scenarioFinish.nextScenarios[i].route1RequiredStoryPoint;
                                }
                            }
                        }
                        if(route == 2) {
                            for(int i = 0; i < NBPTMainSystem.scenarioFinish.nextScenarios.Length; i++) {
                                if(NBPTMainSystem.scenarioFinish.nextScenarios[i].stage == 100) {
                                    ReplenishManager.limitAffection = (int)NBPTMainSystem.scenarioFinish.nextScenarios[i].route1RequiredStoryPoint;
                                }
                            }
                        }
                    } else {
                        if(route == 1) {
                            for(int i = 0; i < NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].nextScenarios.Length; i++) {
                                if(NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].nextScenarios[i].stage == 200) {
                                    ReplenishManager.limitAffection = (int)NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].nextScenarios[i].route1RequiredStoryPoint;
                                }
                            }
                        }
                        if(route == 2) {
                            for(int i = 0; i < NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].nextScenarios.Length; i++) {
                                if(NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].nextScenarios[i].stage == 100) {
                                    ReplenishManager.limitAffection = (int)NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].nextScenarios[i].route1RequiredStoryPoint;
                                }
                            }
                        }
                    }
                    break;
            }

            ReplenishCanvas.SetActive(true);
        }
    }

    /// <summary>
    /// Writes this screen's requirement and current-point labels, then refreshes button visibility.
    /// checkUserStatus is only forwarded to CheckAttention; the labels here choose their source by
    /// scenarioFinish alone.
    /// </summary>
    public void StatusUpdate(bool checkUserStatus = false) {
        switch(sceneName) {
            case StoryManager.SceneName.Story:
                // Only the Story branch checks for missing labels or scenarioStart; the selection
                // branches use every label and value without null checks.
                if(NBPTMainSystem.scenarioStart != null) {
                    if(nextStoryText != null)
                        nextStoryText.text = NBPTMainSystem.scenarioStart.title;
                    if(RemainingStoryTicketsText != null)
                        RemainingStoryTicketsText.text = NBPTMainSystem.storyGauge.ToString();
                    if(UseStoryTicketsText != null)
                        UseStoryTicketsText.text = NBPTMainSystem.scenarioStart.requiredTicket.ToString();
                }
                break;
            case StoryManager.SceneName.StorySelectRoute:
                requiredValueHappyText.text = NBPTMainSystem.scenarioStart.route2RequiredStoryPoint.Value.ToString();
                requiredValueNormalText.text = NBPTMainSystem.scenarioStart.route1RequiredStoryPoint.Value.ToString();
                currentValueText.text = NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].currentStoryPoint.Value.ToString();
                break;
            case StoryManager.SceneName.StorySelectEnd:
                if(NBPTMainSystem.scenarioFinish != null && NBPTMainSystem.scenarioFinish.nextScenarios.Length > 1) {
                    for(int i = 0; i < NBPTMainSystem.scenarioFinish.nextScenarios.Length; i++) {
                        switch(NBPTMainSystem.scenarioFinish.nextScenarios[i].stage) {
                            case 100:
                                requiredValueHappyText.text = NBPTMainSystem.scenarioFinish.nextScenarios[i].route1RequiredStoryPoint.Value.ToString();
                                break;
                            case 200:
                                requiredValueNormalText.text = NBPTMainSystem.scenarioFinish.nextScenarios[i].route1RequiredStoryPoint.Value.ToString();
                                break;
                        }
                    }
                    // The current value always shows the character's saved points, even when the
                    // requirements come from scenarioFinish.
                    currentValueText.text = NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].currentStoryPoint.Value.ToString();
                } else {
                    for(int i = 0; i < NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].nextScenarios.Length; i++) {
                        switch(NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].nextScenarios[i].stage) {
                            case 100:
                                requiredValueHappyText.text = NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].nextScenarios[i].route1RequiredStoryPoint.Value.ToString();
                                break;
                            case 200:
                                requiredValueNormalText.text = NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].nextScenarios[i].route1RequiredStoryPoint.Value.ToString();
                                break;
                        }
                    }
                    currentValueText.text = NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].currentStoryPoint.Value.ToString();
                }
                break;
        }

        CheckAttention(checkUserStatus);
    }
}
