/*
 * Checks the window right after a Local-mode start: the title carries the entry assembly's
 * four-part version and "(Local)", the firmware page comes first, and with no unit the
 * no-connection image and label show while the firmware panel stays hidden.
 */
using System.Reflection;
using Xunit;

namespace Tallarix.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheFirmwareTabWithNoConnectionAndTheBrandedTitle()
        {
            var app = App.Instance;
            app.WaitFor(() => app.Window.Visible, "the main window");
            // Earlier tests may leave a unit plugged in the shared App, so it is unplugged before
            // checking the no-connection state.
            app.Unplug();
            var version = typeof(MainWindow).Assembly.GetName().Version;
            var entry = Assembly.GetEntryAssembly().GetName().Version;

            Assert.Equal($"Tallarix {entry.Major}.{entry.Minor}.{entry.Build}.{entry.Revision} (Local)", app.Run(() => app.Window.Title));
            Assert.Equal(0, app.Run(() => app.Widget<Gtk.Notebook>("notebook1").Page));
            Assert.True(app.Run(() => app.Widget<Gtk.Image>("NoConnectionImage").Visible));
            var info = app.Widget<InfoPanelControl>("InfoPanel1");
            Assert.Equal("No USB connection.", app.Label(info, "NoConnectionLabel1"));
            Assert.True(app.Run(() => App.Get<Gtk.Label>(info, "NoConnectionLabel1").Visible));
            Assert.False(app.Run(() => app.Widget<FWUpgradePanel>("FWUpgradePanel").Visible));
            Assert.NotNull(version);
        }
    }
}
