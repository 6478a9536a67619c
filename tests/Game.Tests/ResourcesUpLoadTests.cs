// The resource sync tool against the GameServer's resource folder: downloads of what changed, uploads.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    using Assert = Xunit.Assert;

    /// <summary>
    /// Each test instance gets its own temporary resource folder, which becomes the server's
    /// resource folder, and the tool is pointed at the server's php scripts. Dispose undoes both.
    /// Static state the tool reads (Server.ResourceFolder, ResourcesUpLoad.baseURL, FileDialog
    /// paths) is reset here, per instance.
    /// </summary>
    public class ResourcesUpLoadTests : Harness
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each instance's folder name is
        /// unique and two tests never share server files.
        /// </summary>
        private readonly string files = Path.Combine(Path.GetTempPath(), "game-resources-" + Guid.NewGuid().ToString("N"));

        public ResourcesUpLoadTests()
        {
            // The folder must exist before the server is told to serve from it; the tests then
            // write files straight into it to change what the server offers.
            Directory.CreateDirectory(files);
            Server.ResourceFolder = files;
            // The base URL ends in "php/", so the tool's requests reach scripts such as
            // DownloadResources.php under the same server Url.
            ResourcesUpLoad.baseURL = Url + "php/";
        }

        public override void Dispose()
        {
            base.Dispose();
            // FileDialog's paths are static and are cleared so that a later test's dialog call
            // does not return this test's picks. The recursive delete also removes files uploaded
            // into the folder.
            FileDialog.FilePath = FileDialog.FolderPath = null;
            Directory.Delete(files, true);
        }

        // The tool as a scene holds it: its Start runs the download; stepped until the job is over.
        private ResourcesUpLoad Tool()
        {
            // The three Text components are given to the tool before the first engine step; num is
            // read by the tests as "done / total". One Step lets Start run, then Idle waits for
            // the job.
            var tool = new GameObject("ResourcesUpLoad").AddComponent<ResourcesUpLoad>();
            tool.filenametext = new GameObject("FileName").AddComponent<Text>();
            tool.progress = new GameObject("Progress").AddComponent<Text>();
            tool.num = new GameObject("Num").AddComponent<Text>();
            EngineHost.Step();
            Idle(tool);
            return tool;
        }

        private void Idle(ResourcesUpLoad tool)
        {
            // isProcessing is private, so it is read by reflection each time the condition is
            // checked; StepUntil keeps stepping while it is true, up to the limit of 6000.
            FieldInfo busy = typeof(ResourcesUpLoad).GetField("isProcessing", BindingFlags.NonPublic | BindingFlags.Instance);
            StepUntil(() => !(bool)busy.GetValue(tool), 6000);
        }

        private string Local(string name)
        {
            // Downloaded files land under DataPath, so Local builds the path the assertions read
            // back.
            return Path.Combine(DataPath, name);
        }

        [Fact]
        public void DownloadsAllThenNothingThenOnlyTheChangedFile()
        {
            File.WriteAllText(Path.Combine(files, "a.txt"), "a1");
            File.WriteAllText(Path.Combine(files, "b.txt"), "b1");
            // Two server files and no local copies give "2 / 2", and each file's content is copied
            // unchanged.
            Assert.Equal("2 / 2", Tool().num.text);
            Assert.Equal("a1", File.ReadAllText(Local("a.txt")));
            Assert.Equal("b1", File.ReadAllText(Local("b.txt")));
            // The local copies are deleted, yet the next run fetches nothing, so what is
            // downloaded does not depend on whether a local copy exists.
            File.Delete(Local("a.txt"));
            File.Delete(Local("b.txt"));
            Tool();
            Assert.False(File.Exists(Local("a.txt")) || File.Exists(Local("b.txt")));
            // Only b.txt changed, so the count is "1 / 1" and a.txt is not brought back.
            File.WriteAllText(Path.Combine(files, "b.txt"), "b2");
            Assert.Equal("1 / 1", Tool().num.text);
            Assert.False(File.Exists(Local("a.txt")));
            Assert.Equal("b2", File.ReadAllText(Local("b.txt")));
            File.WriteAllText(Path.Combine(files, "a.txt"), "a2");
            Assert.Equal("1 / 1", Tool().num.text);
            Assert.Equal("a2", File.ReadAllText(Local("a.txt")));
            // A failed download is not saved, and the next run fetches it again.
            File.WriteAllText(Path.Combine(files, "b.txt"), "b3");
            // The handler is replaced by one that first restores the original and then throws, so
            // only the very next download fails and the following run uses the real script again.
            var download = Server.Php["DownloadResources.php"];
            Server.Php["DownloadResources.php"] = (body, type) => { Server.Php["DownloadResources.php"] = download; throw new FileNotFoundException(); };
            Tool();
            // After the failed run the local b.txt still holds "b2"; the second run fetches "b3",
            // showing the failure was not recorded as fetched.
            Assert.Equal("b2", File.ReadAllText(Local("b.txt")));
            Tool();
            Assert.Equal("b3", File.ReadAllText(Local("b.txt")));
        }

        [Fact]
        public void UploadedFilesAppearOnTheServer()
        {
            // Two files are made in a picked folder under DataPath. Picking one file uploads only
            // it, and d.txt stays off the server until the whole folder is picked.
            string picked = Directory.CreateDirectory(Local("picked")).FullName;
            File.WriteAllText(Path.Combine(picked, "c.txt"), "c1");
            File.WriteAllText(Path.Combine(picked, "d.txt"), "d1");
            var tool = Tool();
            FileDialog.FilePath = Path.Combine(picked, "c.txt");
            tool.Open_File_Dialog();
            Idle(tool);
            Assert.Equal("c1", File.ReadAllText(Path.Combine(files, "c.txt")));
            Assert.False(File.Exists(Path.Combine(files, "d.txt")));
            FileDialog.FolderPath = picked;
            tool.Folder_Browser_Dialog();
            Idle(tool);
            Assert.Equal("d1", File.ReadAllText(Path.Combine(files, "d.txt")));
            // A fresh tool's download then brings the uploaded d.txt back into DataPath, closing
            // the round trip.
            Tool();
            Assert.Equal("d1", File.ReadAllText(Local("d.txt")));
        }
    }
}
