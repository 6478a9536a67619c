// Boot: Startup's first screen, the privacy policy text, the story gauge.
using System;
using System.IO;
using System.Text.Json;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    using Assert = Xunit.Assert;

    public class BootTests : Harness
    {
        [Fact]
        public void FirstStartGoesToLanguageSelectWithHeaderAndFooter()
        {
            Boot();
            // Steps frames until the first screen is active, so the header and footer checked next
            // must already exist by then.
            StepUntil(() => Active == "LanguageSelect");
            Assert.True(HeaderManager.headerObj != null && FooterManager.footerObj != null);
        }

        [Fact]
        public void PrivacyPolicyShowsTheTextOfTheSetLanguage()
        {
            Boot();
            // The screen's text is read from the output of both commands, so the test fails if the
            // page shows anything other than the file's English text after the "Content/Text: "
            // label.
            string shown = Run("scene PrivacyPolicy") + Run("show");
            var json = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Json/SystemText.json")));
            string english = json.RootElement.GetProperty("help").GetProperty("privacyPolicy").GetProperty("en").GetProperty("text").GetString();
            Assert.Contains("Content/Text: " + english, shown);
        }

        [Fact]
        public void StoryGaugeRefillsWithTimeAndIsKeptAcrossARestart()
        {
            Boot();
            NBPTMainSystem.StoryGaugeDec(3);
            Assert.Equal(NBPTMainSystem.storyGaugeMax - 3, NBPTMainSystem.StoryGaugeGet());
            // The stored last time is set 130 minutes back, part by part, and with 3 points spent
            // the gauge must read max - 1, so that span gives back 2 of the 3.
            DateTime before = DateTime.Now.AddMinutes(-130);
            int[] parts = { before.Year, before.Month, before.Day, before.Hour, before.Minute, before.Second, before.Millisecond };
            string[] names = { "year", "month", "day", "hour", "minute", "second", "millisecond" };
            for (int i = 0; i < names.Length; i++) PlayerPrefs.SetInt("nbpt_last_date_time_" + names[i], parts[i]);
            Assert.Equal(NBPTMainSystem.storyGaugeMax - 1, NBPTMainSystem.StoryGaugeGet());
            EngineHost.Reset();
            // Zeroing the static field after the reset means the max - 1 read after the second
            // boot can't be a value left in memory from the first run.
            NBPTMainSystem.storyGauge = 0;
            Boot();
            Assert.Equal(NBPTMainSystem.storyGaugeMax - 1, NBPTMainSystem.StoryGaugeGet());
        }
    }
}
