/*
 * Shows an upgrade progress panel of four rows, each with a status icon, a progress bar and a
 * percent label, placed at fixed pixel positions inside a Gtk.Fixed. Build creates every widget
 * and leaves the panel hidden. InitializeUI must run next, because it themes the labels and fills
 * three parallel lists in row order: download, installing, reset, complete. The other methods then
 * pick a row by integer index into those lists, so a stage value's integer must be 0 to 3. Reset
 * and Initialize clear every row, InitStage clears one, and OnProgress, EndStage and OnFailure
 * update one row's bar, text or icon.
 */
namespace Tallarix
{
    using System.Collections.Generic;
    using Gdk;
    using System;

    using Pango;
    using Shared;

    [System.ComponentModel.ToolboxItem(true)]
    public class FWProgressPanel : Gtk.Bin
    {
        #region fields

        private Gtk.Fixed ProgressPanelFixed;
        private Gtk.Image ProgressBarBackgroundImage;
        private Gtk.Label InstallingVersionLabel;
        private Gtk.Label DeviceResetLabel;
        private Gtk.Label UpgradeCompleteLabel;
        private Gtk.Label SWLabel1Text;
        private Gtk.Label InstallingVersion2Label;
        private Gtk.Label DeviceReset3Label;
        private Gtk.Label UpgradeComplete4Label;
        private Gtk.Image SWDownloadImage;
        private Gtk.Label SWDownloadLabel;
        private Gtk.Image InstallingVersionImage;
        private Gtk.Image DeviceResetImage;
        private Gtk.Image UpgradeCompleteImage;
        private Gtk.Label SWDownloadPercent;
        private Gtk.Label InstallVersionPercent;
        private Gtk.Label DeviceResetPercent;
        private Gtk.Label UpgradeCompletePercent;
        private Gtk.ProgressBar SWDownloadProgressBar;
        private Gtk.ProgressBar InstallingVersionProgressBar;
        private Gtk.ProgressBar DeviceResetProgressBar;
        private Gtk.ProgressBar UpgradeCompleteProgressBar;

        /// <summary>
        /// Parallel lists indexed by row: 0 is the download row, 1 installing, 2 device reset, 3
        /// upgrade complete. They stay empty until InitializeUI fills them. Before that, Reset does
        /// nothing and any method that indexes them throws ArgumentOutOfRangeException.
        /// </summary>
        private readonly List<Gtk.Image> _images = new List<Gtk.Image>();
        private readonly List<Gtk.ProgressBar> _progressbars = new List<Gtk.ProgressBar>();
        private readonly List<Gtk.Label> _percents = new List<Gtk.Label>();
        /// <summary>
        /// Icons resolved once when the panel is constructed and shared by every row: _unCheckIcon
        /// marks a pending row, _checkIcon a finished one and _errorIcon a failed one.
        /// </summary>
        private readonly Pixbuf _checkIcon = Utils.ResolveImage("UAV-ok-02");
        private readonly Pixbuf _unCheckIcon = Utils.ResolveImage("UAV-ok-01");
        private readonly Pixbuf _errorIcon = Utils.ResolveImage("UAV-Error");
        #endregion

        public FWProgressPanel()
        {
            // Build only creates and places the widgets; the row lists stay empty until
            // InitializeUI is called.
            this.Build();
        }

        public void InitializeUI()
        {
            var color = new Gdk.Color();
            // Parse writes the theme's MainForeground colour into color through the ref argument.
            Gdk.Color.Parse(BrandingResourceResolver.GetThemeProperty("MainForeground"), ref color);

            // Only labels get the colour and font: the as cast yields null for the images and
            // progress bars, and ?. skips them.
            foreach (var widget in ProgressPanelFixed.AllChildren)
            {
                (widget as Gtk.Label)?.ModifyFg(Gtk.StateType.Normal, color);
                (widget as Gtk.Label)?.ModifyFont(FontCreator.GetNormalFont());
            }

            // The order of these Add calls defines the row index that every other method uses.
            // Calling InitializeUI again appends a second copy, but indices 0 to 3 still reach the
            // same widgets.
            _images.Add(SWDownloadImage);
            _images.Add(InstallingVersionImage);
            _images.Add(DeviceResetImage);
            _images.Add(UpgradeCompleteImage);

            _progressbars.Add(SWDownloadProgressBar);
            _progressbars.Add(InstallingVersionProgressBar);
            _progressbars.Add(DeviceResetProgressBar);
            _progressbars.Add(UpgradeCompleteProgressBar);

            _percents.Add(SWDownloadPercent);
            _percents.Add(InstallVersionPercent);
            _percents.Add(DeviceResetPercent);
            _percents.Add(UpgradeCompletePercent);
        }

        /// <summary>
        /// Reset all images
        /// </summary>
        public void Reset()
        {
            // Puts every row back to its starting look: pending icon, empty bar and 0% text, with
            // bars and percent labels forced visible.
            foreach (var image in _images)
            {
                image.Pixbuf = _unCheckIcon;
            }

            foreach (var bar in _progressbars)
            {
                bar.Visible = true;
                bar.Fraction = 0;
            }

            foreach (var percent in _percents)
            {
                percent.Text = "0%";
                percent.Visible = true;
            }
        }

        /// <summary>
        /// Initialize UI
        /// </summary>
        public void Initialize()
        {
            // Reset clears all rows first. The background and the four icons are then reloaded
            // through Utils.ResolveImage instead of the embedded resources loaded in Build.
            Reset();
            this.ProgressBarBackgroundImage.Pixbuf = Utils.ResolveImage("back_cheking_for_new_version");
            this.SWDownloadImage.Pixbuf = Utils.ResolveImage("UAV-ok-01");
            this.InstallingVersionImage.Pixbuf = Utils.ResolveImage("UAV-ok-01");
            this.DeviceResetImage.Pixbuf = Utils.ResolveImage("UAV-ok-01");
            this.UpgradeCompleteImage.Pixbuf = Utils.ResolveImage("UAV-ok-01");
        }

        /// <summary>
        /// Clears a single row the same way Reset clears all of them. A stageNum of 4, one past the
        /// last row, is ignored; a negative value or one above 4 throws from the list indexer.
        /// </summary>
        public void InitStage(int stageNum)
        {
            if (stageNum != 4)
            {
                this._images[stageNum].Pixbuf = _unCheckIcon;
                this._progressbars[stageNum].Visible = true;
                this._progressbars[stageNum].Fraction = 0;
                this._percents[stageNum].Visible = true;
                this._percents[stageNum].Text = "0%";
            }
        }

        /// <summary>
        /// End stage method
        /// </summary>
        /// <param name="stage"> stage to end</param>
        public void EndStage(UpgradeStages stage)
        {
            // Undefined and anything past it are ignored. A negative value is not filtered and
            // throws from the indexer.
            if (stage < UpgradeStages.Undefined)
            {
                // Gives the row its finished look: check icon, a full bar (Fraction 1 is the top
                // of the 0 to 1 range) and 100% text. The bar stays visible.
                this._images[(int)stage].Pixbuf = _checkIcon;
                this._progressbars[(int)stage].Fraction = 1;
                this._percents[(int)stage].Text = "100%";
            }
        }

        public void OnProgress(UpgradeStages stage, int percentage)
        {
            // Dividing by 100.0 keeps this in floating point, so 45 gives a Fraction of 0.45,
            // where the integer 45 / 100 would give 0. The stage is not range-checked, so any
            // value whose integer is outside 0 to 3 throws.
            this._progressbars[(int)stage].Fraction = percentage / 100.0;
            // The text shows the raw integer, so 45 becomes "45%"; nothing here limits it to 0 to
            // 100.
            this._percents[(int)stage].Text = percentage + "%";
        }

        public void OnFailure(UpgradeStages stage)
        {
            // Only the icon changes; the bar and percent text keep whatever OnProgress last set.
            this._images[(int)stage].Pixbuf = _errorIcon;
        }

        /// <summary>
        /// Builds the whole widget tree; InitializeUI relies on the fields assigned here being
        /// non-null.
        /// </summary>
        protected virtual void Build()
        {
            Stetic.Gui.Initialize(this);
            Stetic.BinContainer.Attach(this);
            this.Name = "Tallarix.FWProgressPanel";

            this.ProgressPanelFixed = new Gtk.Fixed();
            this.ProgressPanelFixed.Name = "ProgressPanelFixed";
            // With HasWindow false, the Fixed draws onto its parent's window instead of creating
            // its own.
            this.ProgressPanelFixed.HasWindow = false;

            this.ProgressBarBackgroundImage = new Gtk.Image();
            this.ProgressBarBackgroundImage.Name = "ProgressBarBackgroundImage";
            this.ProgressBarBackgroundImage.Pixbuf = Pixbuf.LoadFromResource("Tallarix.Branding.images.FirmwareUpgrade.back_cheking_for_new_version.png");
            // Added without a position, so Gtk.Fixed puts it at 0,0. It is added first, before the
            // row widgets that are placed over it.
            this.ProgressPanelFixed.Add(this.ProgressBarBackgroundImage);

            this.InstallingVersionLabel = new Gtk.Label();
            this.InstallingVersionLabel.Name = "InstallingVersionLabel";
            this.InstallingVersionLabel.LabelProp = "Installing Version";
            this.ProgressPanelFixed.Add(this.InstallingVersionLabel);
            // The indexer returns the child wrapper whose X and Y set the label's pixel position
            // in the Fixed. Stage-name labels sit at X 60, with rows 20 pixels apart at Y 13, 33,
            // 53 and 73.
            var child1 = (Gtk.Fixed.FixedChild)this.ProgressPanelFixed[this.InstallingVersionLabel];
            child1.X = 60;
            child1.Y = 33;

            this.DeviceResetLabel = new Gtk.Label();
            this.DeviceResetLabel.Name = "DeviceResetLabel";
            this.DeviceResetLabel.LabelProp = "Device Reset";
            this.ProgressPanelFixed.Add(this.DeviceResetLabel);
            var child2 = (Gtk.Fixed.FixedChild)this.ProgressPanelFixed[this.DeviceResetLabel];
            child2.X = 60;
            child2.Y = 53;

            this.UpgradeCompleteLabel = new Gtk.Label();
            this.UpgradeCompleteLabel.Name = "UpgradeCompleteLabel";
            this.UpgradeCompleteLabel.LabelProp = "Upgrade Complete";
            this.ProgressPanelFixed.Add(this.UpgradeCompleteLabel);
            var child3 = (Gtk.Fixed.FixedChild)this.ProgressPanelFixed[this.UpgradeCompleteLabel];
            child3.X = 60;
            child3.Y = 73;

            this.SWLabel1Text = new Gtk.Label();
            this.SWLabel1Text.Name = "SWLabel1Text";
            // Number labels sit at X 40, just left of the stage names, on the same Y rows.
            this.SWLabel1Text.LabelProp = "1 |";
            this.ProgressPanelFixed.Add(this.SWLabel1Text);
            var child4 = (Gtk.Fixed.FixedChild)this.ProgressPanelFixed[this.SWLabel1Text];
            child4.X = 40;
            child4.Y = 13;

            this.InstallingVersion2Label = new Gtk.Label();
            this.InstallingVersion2Label.Name = "InstallingVersion2Label";
            this.InstallingVersion2Label.LabelProp = "2 |";
            this.ProgressPanelFixed.Add(this.InstallingVersion2Label);
            var child5 = (Gtk.Fixed.FixedChild)this.ProgressPanelFixed[this.InstallingVersion2Label];
            child5.X = 40;
            child5.Y = 33;

            this.DeviceReset3Label = new Gtk.Label();
            this.DeviceReset3Label.Name = "DeviceReset3Label";
            this.DeviceReset3Label.LabelProp = "3 |";
            this.ProgressPanelFixed.Add(this.DeviceReset3Label);
            var child6 = (Gtk.Fixed.FixedChild)this.ProgressPanelFixed[this.DeviceReset3Label];
            child6.X = 40;
            child6.Y = 53;

            this.UpgradeComplete4Label = new Gtk.Label();
            this.UpgradeComplete4Label.Name = "UpgradeComplete4Label";
            // Xalign 0 left-aligns this text within its allocation; the other labels keep the
            // default alignment.
            this.UpgradeComplete4Label.Xalign = 0f;
            this.UpgradeComplete4Label.LabelProp = "4 |";
            this.ProgressPanelFixed.Add(this.UpgradeComplete4Label);
            var child7 = (Gtk.Fixed.FixedChild)this.ProgressPanelFixed[this.UpgradeComplete4Label];
            child7.X = 40;
            child7.Y = 73;

            this.SWDownloadImage = new Gtk.Image();
            this.SWDownloadImage.Name = "SWDownloadImage";
            // Each icon sits at X 15, 3 pixels above its row's text, for example Y 10 for the text
            // at Y 13.
            this.SWDownloadImage.Pixbuf = Pixbuf.LoadFromResource("Tallarix.Branding.images.UAV-ok-01.png");
            this.ProgressPanelFixed.Add(this.SWDownloadImage);
            var child8 = (Gtk.Fixed.FixedChild)this.ProgressPanelFixed[this.SWDownloadImage];
            child8.X = 15;
            child8.Y = 10;

            this.SWDownloadLabel = new Gtk.Label();
            this.SWDownloadLabel.Name = "SWDownloadLabel";
            this.SWDownloadLabel.LabelProp = "SW download";
            this.ProgressPanelFixed.Add(this.SWDownloadLabel);
            var child9 = (Gtk.Fixed.FixedChild)this.ProgressPanelFixed[this.SWDownloadLabel];
            child9.X = 60;
            child9.Y = 13;

            this.InstallingVersionImage = new Gtk.Image();
            this.InstallingVersionImage.Name = "InstallingVersionImage";
            this.InstallingVersionImage.Pixbuf = Pixbuf.LoadFromResource("Tallarix.Branding.images.UAV-ok-01.png");
            this.ProgressPanelFixed.Add(this.InstallingVersionImage);
            var child10 = (Gtk.Fixed.FixedChild)this.ProgressPanelFixed[this.InstallingVersionImage];
            child10.X = 15;
            child10.Y = 30;

            this.DeviceResetImage = new Gtk.Image();
            this.DeviceResetImage.Name = "DeviceResetImage";
            this.DeviceResetImage.Pixbuf = Pixbuf.LoadFromResource("Tallarix.Branding.images.UAV-ok-01.png");
            this.ProgressPanelFixed.Add(this.DeviceResetImage);
            var child11 = (Gtk.Fixed.FixedChild)this.ProgressPanelFixed[this.DeviceResetImage];
            child11.X = 15;
            child11.Y = 50;

            this.UpgradeCompleteImage = new Gtk.Image();
            this.UpgradeCompleteImage.Name = "UpgradeCompleteImage";
            this.UpgradeCompleteImage.Pixbuf = Pixbuf.LoadFromResource("Tallarix.Branding.images.UAV-ok-01.png");
            this.ProgressPanelFixed.Add(this.UpgradeCompleteImage);
            var child12 = (Gtk.Fixed.FixedChild)this.ProgressPanelFixed[this.UpgradeCompleteImage];
            child12.X = 15;
            child12.Y = 70;

            this.SWDownloadPercent = new Gtk.Label();
            this.SWDownloadPercent.Name = "SWDownloadPercent";
            this.SWDownloadPercent.LabelProp = "0%";
            this.ProgressPanelFixed.Add(this.SWDownloadPercent);
            var child13 = (Gtk.Fixed.FixedChild)this.ProgressPanelFixed[this.SWDownloadPercent];
            // Percent labels start at X 490, which is 15 pixels past the bars' right edge at 175 +
            // 300 = 475.
            child13.X = 490;
            child13.Y = 13;

            this.InstallVersionPercent = new Gtk.Label();
            this.InstallVersionPercent.Name = "InstallVersionPercent";
            this.InstallVersionPercent.LabelProp = "0%";
            this.ProgressPanelFixed.Add(this.InstallVersionPercent);
            var child14 = (Gtk.Fixed.FixedChild)this.ProgressPanelFixed[this.InstallVersionPercent];
            child14.X = 490;
            child14.Y = 33;

            this.DeviceResetPercent = new Gtk.Label();
            this.DeviceResetPercent.Name = "DeviceResetPercent";
            this.DeviceResetPercent.LabelProp = "0%";
            this.ProgressPanelFixed.Add(this.DeviceResetPercent);
            var child15 = (Gtk.Fixed.FixedChild)this.ProgressPanelFixed[this.DeviceResetPercent];
            child15.X = 490;
            child15.Y = 53;

            this.UpgradeCompletePercent = new Gtk.Label();
            this.UpgradeCompletePercent.Name = "UpgradeCompletePercent";
            this.UpgradeCompletePercent.LabelProp = "0%";
            this.ProgressPanelFixed.Add(this.UpgradeCompletePercent);
            var child16 = (Gtk.Fixed.FixedChild)this.ProgressPanelFixed[this.UpgradeCompletePercent];
            child16.X = 490;
            child16.Y = 73;

            this.SWDownloadProgressBar = new Gtk.ProgressBar();
            // Each of the four bars requests 300 by 10 pixels at X 175, with its Y 4 pixels below
            // the row text, for example 17 for the text at 13.
            this.SWDownloadProgressBar.WidthRequest = 300;
            this.SWDownloadProgressBar.HeightRequest = 10;
            this.SWDownloadProgressBar.Name = "SWDownloadProgressBar";
            this.ProgressPanelFixed.Add(this.SWDownloadProgressBar);
            var child17 = (Gtk.Fixed.FixedChild)this.ProgressPanelFixed[this.SWDownloadProgressBar];
            child17.X = 175;
            child17.Y = 17;

            this.InstallingVersionProgressBar = new Gtk.ProgressBar();
            this.InstallingVersionProgressBar.WidthRequest = 300;
            this.InstallingVersionProgressBar.HeightRequest = 10;
            this.InstallingVersionProgressBar.Name = "InstallingVersionProgressBar";
            this.ProgressPanelFixed.Add(this.InstallingVersionProgressBar);
            var child18 = (Gtk.Fixed.FixedChild)this.ProgressPanelFixed[this.InstallingVersionProgressBar];
            child18.X = 175;
            child18.Y = 37;

            this.DeviceResetProgressBar = new Gtk.ProgressBar();
            this.DeviceResetProgressBar.WidthRequest = 300;
            this.DeviceResetProgressBar.HeightRequest = 10;
            this.DeviceResetProgressBar.Name = "DeviceResetProgressBar";
            this.ProgressPanelFixed.Add(this.DeviceResetProgressBar);
            var child19 = (Gtk.Fixed.FixedChild)this.ProgressPanelFixed[this.DeviceResetProgressBar];
            child19.X = 175;
            child19.Y = 57;

            this.UpgradeCompleteProgressBar = new Gtk.ProgressBar();
            this.UpgradeCompleteProgressBar.WidthRequest = 300;
            this.UpgradeCompleteProgressBar.HeightRequest = 10;
            this.UpgradeCompleteProgressBar.Name = "UpgradeCompleteProgressBar";
            this.ProgressPanelFixed.Add(this.UpgradeCompleteProgressBar);
            var child20 = (Gtk.Fixed.FixedChild)this.ProgressPanelFixed[this.UpgradeCompleteProgressBar];
            child20.X = 175;
            child20.Y = 77;

            this.Add(this.ProgressPanelFixed);
            // ShowAll makes every inner widget visible, and Hide then hides only the panel itself.
            // A later Show on the panel therefore displays the whole tree at once.
            if (this.Child != null)
            {
                this.Child.ShowAll();
            }
            this.Hide();
        }
    }
}
