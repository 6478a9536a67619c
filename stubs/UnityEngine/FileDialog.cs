// Stand-in for a desktop file/folder dialog (none exists on this machine): the "chosen" path is a setting, the static
// field if set (tests), else env GAME_FILE_DIALOG_FILE / GAME_FILE_DIALOG_FOLDER; null or empty means cancelled.
using System;

public static class FileDialog
{
    public static string FilePath;
    public static string FolderPath;

    public static string OpenFile()
    {
        return FilePath ?? Environment.GetEnvironmentVariable("GAME_FILE_DIALOG_FILE");
    }

    public static string OpenFolder()
    {
        return FolderPath ?? Environment.GetEnvironmentVariable("GAME_FILE_DIALOG_FOLDER");
    }
}
