/// <summary>
/// The character chosen for the bust-up viewer (index into its file list).
/// </summary>
public static class SelectCharacter
{
    public static int selectCharacter;
}
