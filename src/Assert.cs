/// <summary>
/// The game's own checks.
/// </summary>
public static class Assert
{
    /// <summary>
    /// Throws when obj is null, including a destroyed UnityEngine.Object.
    /// </summary>
    public static void NonNull(object obj)
    {
        UnityEngine.Object unityObject = obj as UnityEngine.Object;
        if (obj == null || (!ReferenceEquals(unityObject, null) && unityObject == null))
        {
            throw new System.NullReferenceException("Assert.NonNull failed");
        }
    }
}
