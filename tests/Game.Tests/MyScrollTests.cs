/*
 * Builds a bare horizontal ScrollRect with a MyScroll and a left arrow Button and sets its Loop
 * and leftButton fields through the scene table. It then checks how DecNum and AddNum move the
 * index over 0..last, wrapping or clamping.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    using Assert = Xunit.Assert;

    public class MyScrollTests : Harness
    {
        // A scroll over 0..last and its left arrow.
        private (MyScroll scroll, Button left) Make(bool loop, int last)
        {
            var go = new GameObject("Scroll");
            go.AddComponent<ScrollRect>().horizontal = true;
            var scroll = go.AddComponent<MyScroll>();
            var left = new GameObject("Left").AddComponent<Button>();
            Player.SceneTable.Set(scroll, "Loop", loop);
            Player.SceneTable.Set(scroll, "leftButton", left);
            // Called after Loop and leftButton are set.
            scroll.SetMax(last);
            EngineHost.Step();
            return (scroll, left);
        }

        [Fact]
        public void LoopWrapsAtBothEnds()
        {
            var (scroll, _) = Make(true, 2);
            scroll.DecNum();
            Assert.Equal(2, scroll.GetNum());
            scroll.AddNum();
            // With looping on, going down from 0 gives last, here 2, and going up from 2 gives 0.
            Assert.Equal(0, scroll.GetNum());
        }

        [Fact]
        public void WithoutLoopItClampsAndHidesTheArrowAtTheStart()
        {
            var (scroll, left) = Make(false, 2);
            scroll.DecNum();
            Assert.Equal(0, scroll.GetNum());
            Assert.False(left.gameObject.activeSelf);
            // Four steps up from 0 stop at 2. The arrow hides only at index 0.
            for (int i = 0; i < 4; i++) scroll.AddNum();
            Assert.Equal(2, scroll.GetNum());
            Assert.True(left.gameObject.activeSelf);
        }
    }
}
