/*
 * Checks that PlatformInfo.Instance returns one shared object, and that the desktop player reports
 * mouse input, not touch or web player.
 */
using LanleVan.Framework;
using LanleVan.Framework.InputManagement;
using Xunit;

namespace LanleVan.Tests
{
    public class PlatformInfoTests : EngineTest
    {
        [Fact]
        public void PlatformInfo_TreatsTheDesktopPlayerAsAMouseDevice()
        {
            PlatformInfo info = PlatformInfo.Instance;
            Assert.Same(info, PlatformInfo.Instance);
            Assert.Equal(InputManager.InputType.Mouse, info.PlatformInputType);
            Assert.False(info.IsTouchDevice || info.IsWebPlayer);
        }
    }
}
