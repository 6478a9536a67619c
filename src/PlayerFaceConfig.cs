/// <summary>
/// Setting: whether the player's own face is shown in the story.
/// </summary>
public static class PlayerFaceConfig
{
    public static bool faceON = true;
}
