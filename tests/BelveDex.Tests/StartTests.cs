using Device;
using Xunit;

namespace BelveDex.Tests
{
    public class StartTests
    {
        [Fact]
        public void LauncherSendsAFirstStartToThePermissionScreen()
        {
            using (var handset = Handset.Start())
            {
                Assert.StartsWith("activity permit_atkeri_act", handset.Run("screen"));
            }
        }
    }
}
