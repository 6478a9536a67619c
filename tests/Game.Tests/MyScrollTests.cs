using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    using Assert = Xunit.Assert;

    public class MyScrollTests : Harness
    {
        private MyScroll Make(bool loop, int last)
        {
            var go = new GameObject("Scroll");
            go.AddComponent<ScrollRect>().horizontal = true;
            var scroll = go.AddComponent<MyScroll>();
            Player.SceneTable.Set(scroll, "Loop", loop);
            Player.SceneTable.Set(scroll, "leftButton", new GameObject("Left").AddComponent<Button>());
            scroll.SetMax(last);
            EngineHost.Step();
            return scroll;
        }

        [Fact]
        public void LoopWrapsAtBothEnds()
        {
            var scroll = Make(true, 2);
            scroll.DecNum();
            Assert.Equal(2, scroll.GetNum());
            scroll.AddNum();
            Assert.Equal(0, scroll.GetNum());
        }

        [Fact]
        public void WithoutLoopItClampsAndHidesTheArrowAtTheStart()
        {
            var scroll = Make(false, 2);
            var left = (Button)typeof(MyScroll).GetField("leftButton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(scroll);
            scroll.DecNum();
            Assert.Equal(0, scroll.GetNum());
            Assert.False(left.gameObject.activeSelf);
            for (int i = 0; i < 4; i++) scroll.AddNum();
            Assert.Equal(2, scroll.GetNum());
            Assert.True(left.gameObject.activeSelf);
        }
    }
}
