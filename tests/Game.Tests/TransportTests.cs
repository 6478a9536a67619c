using UnityEngine;
using Xunit;

namespace Game.Tests
{
    using Assert = Xunit.Assert;

    public class TransportTests : Harness
    {
        [Fact]
        public void UnknownCardCommandLoadsTheErrorScene()
        {
            var jrc = new GameObject("WebTest").AddComponent<JsonRequestController>();
            EngineHost.Step();
            jrc.StartConnection("NoSuchCommand", "{\"version\":\"bbbbbbbbbb\"}");
            StepUntil(() => !jrc.isConnecting());
            Assert.Null(jrc.getRecievedJson());
            StepUntil(() => Active == "Error");
        }
    }
}
