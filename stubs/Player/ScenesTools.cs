// The Player's table: the resource sync tool's scene (the tool's Texts come as placeholders).
namespace Player
{
    public static partial class SceneTable
    {
        static void RegisterTools()
        {
            Scenes["ResourcesUpLoad"] = () => Obj("ResourcesUpLoad", null, typeof(ResourcesUpLoad));
        }
    }
}
