// The start job: the loading form fetches the heartbeat and checks the database; with the service
// down it fails and shows the init-error dialog.
using SyriNix;
using Xunit;

namespace SyriNix.Tests
{
    public class StartTests
    {
        [Fact]
        public void LoadsWithTheServiceAndFailsWithTheInitErrorDialogWithout()
        {
            Ui.Run(() =>
            {
                Network.UserEmail = null;
                LoadingForm loading = new LoadingForm(Ui.Setting("StartStr"), Ui.Setting("CycleStr"), false, 0);
                loading.ShowDialog();
                Assert.False(loading.LoadFailed);
                Assert.True(loading.MyData.DataOK);
                Assert.StartsWith("http://127.0.0.1:", Network.GetStr(1));

                bool errorShown = false;
                Ui.When<FormInitError>(dialog => { errorShown = true; dialog.Close(); });
                LoadingForm down = new LoadingForm(Mbase.Encrypt("http://127.0.0.1:1/beat?"), "", false, 0);
                down.ShowDialog();
                Assert.True(down.LoadFailed);
                Assert.True(errorShown);
            });
        }
    }
}
