/*
 * Tests drive the example host end to end: each writes picture files into its own temporary
 * folder, starts a HostForm on them, then acts through the control's private buttons, picture box
 * and combo boxes, which are reached by reflection on field names. Assertions read back label
 * texts, visibility, colours, the clipboard and exported files. Tests run one at a time because
 * they share the clipboard, the open-form list and the message loop. Dispose closes the window and
 * removes the folder after every test.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AtomMediaVisualizer.Tests
{
    /// <summary>
    /// Each test starts the example host on picture files it writes, and works the control as a user
    /// would: through its buttons, the picture box and the filter lists.
    /// </summary>
    public class MyUserControlTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets a fresh random folder
        /// under the temp path.
        /// </summary>
        private readonly string m_sDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        private HostForm m_Host;

        /// <summary>
        /// Writes a picture at source/group/name.ext under the test folder, filled with one colour
        /// and then drawn on.
        /// </summary>
        private string WritePicture(string path, int width, int height, ImageFormat format, Action<Bitmap> draw = null)
        {
            // The path is relative, so the folders in it become Source and Group once HostForm
            // reads the file.
            string file = Path.Combine(m_sDirectory, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                    graphics.Clear(Color.FromArgb(10, 20, 30));
                // The callback runs after the fill, so the pixels it sets override the background
                // colour.
                draw?.Invoke(bitmap);
                bitmap.Save(file, format);
            }
            // A fixed write time keeps the text of the date label predictable.
            File.SetLastWriteTime(file, new DateTime(2024, 3, 5, 14, 7, 0));
            return file;
        }

        private void Start(params string[] files)
        {
            // With no files the host gets an empty collection, which is how the tests check the
            // no-picture state.
            m_Host = new HostForm(files);
            m_Host.Show();
            // Lets pending window messages run so the control finishes showing and laying out
            // before any assertion reads it.
            Application.DoEvents();
        }

        private T Get<T>(string field)
        {
            // Reads a private instance field of the control by name; if the name does not match,
            // GetField returns null and the test fails with an exception rather than an assertion.
            return (T)typeof(MyUserControl).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_Host.Visualizer);
        }

        private string Text(string control)
        {
            return Get<Control>(control).Text;
        }

        private void Click(string button)
        {
            Get<Button>(button).PerformClick();
        }

        private void Raise(string control, string method, EventArgs args)
        {
            // Calls the protected On... handler directly, which fires the same event a real mouse
            // action would.
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Get<Control>(control), new object[] { args });
        }

        private void MouseMove(int x, int y)
        {
            Raise("pictureBoxMain", "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, x, y, 0));
        }

        public void Dispose()
        {
            // The host is disposed before the folder is deleted; the recursive delete removes
            // every picture the test wrote.
            m_Host?.Dispose();
            Directory.Delete(m_sDirectory, true);
        }

        [Fact]
        public void ShowsTheFirstPictureWithItsProperties()
        {
            string file = WritePicture("cam/steel/a.bmp", 40, 20, ImageFormat.Bmp);
            // Three files in two groups and two sources, so the index label can report a count of
            // three.
            Start(file, WritePicture("cam/steel/b.png", 8, 8, ImageFormat.Png), WritePicture("scan/alloy/c.jpg", 8, 8, ImageFormat.Jpeg));

            Assert.NotNull(Get<PictureBox>("pictureBoxMain").Image);
            Assert.False(Get<Label>("label_NoImage").Visible);
            Assert.Equal("a", Text("labelName"));
            Assert.Equal("steel", Text("labelGroup"));
            Assert.Equal("cam", Text("labelSource"));
            Assert.Equal(file, Text("textBoxComment"));
            Assert.Equal("05.03.2024 14:07", Text("labelDate"));
            Assert.Equal("Bmp", Text("labelFormat"));
            Assert.Equal("3.2 КБ", Text("labelSize"));
            Assert.Equal("40 x 20", Text("labelImageSize"));
            Assert.Equal("1 из 3", Text("labelIndex"));
        }

        [Fact]
        public void WithNoPictureShowsTheMessageAndNothingElse()
        {
            Start();
            // Cleared first, so the later check shows that the clipboard button put nothing there.
            Clipboard.Clear();
            Click("buttonClipboard");
            MouseMove(10, 10);
            // Clicks on the empty picture keep the index at 0, as Next does, so a later load starts at
            // the first picture.
            Raise("pictureBoxMain", "OnClick", EventArgs.Empty);
            Raise("pictureBoxMain", "OnClick", EventArgs.Empty);

            // A public field, so it is read directly rather than by reflection.
            Assert.Equal(0, m_Host.Visualizer.m_iPictureCurrentIndex);
            Assert.Null(Get<PictureBox>("pictureBoxMain").Image);
            Assert.True(Get<Label>("label_NoImage").Visible);
            foreach (string label in new[] { "labelName", "labelGroup", "labelSource", "labelDate", "labelFormat", "labelSize", "labelImageSize", "labelImageScale", "labelIndex" })
                Assert.Equal("", Text(label));
            Assert.False(Clipboard.ContainsImage());
            Assert.False(Get<Label>("labelPixelPosition").Visible);
            Assert.Empty(Get<ComboBox>("comboBoxGroup").Items);
        }

        [Fact]
        public void NextPrevAndTheClickOnThePictureStepAndWrap()
        {
            Start(WritePicture("cam/steel/a.png", 8, 8, ImageFormat.Png), WritePicture("cam/steel/b.png", 8, 8, ImageFormat.Png), WritePicture("cam/steel/c.png", 8, 8, ImageFormat.Png));

            // Next moves from the first picture to the second, and the name label follows.
            Click("buttonNext");
            Assert.Equal("2 из 3", Text("labelIndex"));
            Assert.Equal("b", Text("labelName"));
            Click("buttonNext");
            // A third Next from the last picture wraps to the first.
            Click("buttonNext");
            Assert.Equal("1 из 3", Text("labelIndex"));
            // Prev from the first picture wraps to the last.
            Click("buttonPrev");
            Assert.Equal("3 из 3", Text("labelIndex"));
            Assert.Equal("c", Text("labelName"));
            // A click on the picture acts like Next, so from the last picture it wraps to the
            // first.
            Raise("pictureBoxMain", "OnClick", EventArgs.Empty);
            Assert.Equal("1 из 3", Text("labelIndex"));
            Assert.Equal("a", Text("labelName"));
        }

        [Fact]
        public void OriginalTogglesTheScaleAndAResizeUpdatesIt()
        {
            Start(WritePicture("cam/steel/a.png", 852, 444, ImageFormat.Png));
            // A picture larger than the box starts in zoom mode, shown here at half its size.
            Assert.Equal("50%", Text("labelImageScale"));

            Click("buttonOriginal");
            // The toggle switches the box to CenterImage, showing the picture at full size, and
            // highlights the button.
            Assert.Equal(PictureBoxSizeMode.CenterImage, Get<PictureBox>("pictureBoxMain").SizeMode);
            Assert.Equal("100%", Text("labelImageScale"));
            Assert.Equal(SystemColors.Highlight, Get<Button>("buttonOriginal").BackColor);

            Click("buttonOriginal");
            Assert.Equal("50%", Text("labelImageScale"));
            Assert.Equal(SystemColors.Control, Get<Button>("buttonOriginal").BackColor);

            // Widening the window by 426, half the picture's 852, plus extra height gives the box
            // room to show the picture at full size, so the scale label, recomputed on resize,
            // reads 100%.
            m_Host.ClientSize += new Size(426, 400);
            Application.DoEvents();
            Assert.Equal("100%", Text("labelImageScale"));
        }

        [Fact]
        public void ReadsThePixelUnderThePointerInBothModes()
        {
            Start();
            // An empty first start only measures the picture box; that host is then disposed and
            // replaced.
            Size box = Get<PictureBox>("pictureBoxMain").ClientSize;
            // Twice the box: Zoom shows it at half size filling the box, CenterImage cuts a quarter off each side.
            m_Host.Dispose();
            Start(WritePicture("cam/steel/a.png", 2 * box.Width, 2 * box.Height, ImageFormat.Png, bitmap =>
            {
                bitmap.SetPixel(20, 10, Color.FromArgb(200, 100, 50));
                bitmap.SetPixel(box.Width / 2 + 10, box.Height / 2 + 5, Color.FromArgb(0, 250, 251));
            }));

            // In zoom the picture is shown at half size, so box point (10, 5) doubles to pixel
            // (20, 10).
            MouseMove(10, 5);
            Assert.True(Get<Label>("labelPixelPosition").Visible);
            Assert.Equal("(20; 10)", Text("labelPixelPosition"));
            Assert.Equal(Color.FromArgb(200, 100, 50).ToArgb(), Get<Label>("labelPixelColor").BackColor.ToArgb());
            // The expected 116 is the integer mean of the channels: (200 + 100 + 50) / 3 = 116.67,
            // cut to 116.
            Assert.Equal("i: 116", Text("labelPixelIntensity"));

            Click("buttonOriginal");
            MouseMove(10, 5);
            // CenterImage puts the picture's centre at the box's centre, so box point (10, 5)
            // lands on pixel (box.Width / 2 + 10, box.Height / 2 + 5).
            Assert.Equal("(" + (box.Width / 2 + 10) + "; " + (box.Height / 2 + 5) + ")", Text("labelPixelPosition"));
            Assert.Equal(Color.FromArgb(0, 250, 251).ToArgb(), Get<Label>("labelPixelColor").BackColor.ToArgb());
            // (0 + 250 + 251) / 3 = 167, the same mean as in zoom mode.
            Assert.Equal("i: 167", Text("labelPixelIntensity"));
        }

        [Fact]
        public void HidesThePixelReadoutOffThePicture()
        {
            // A wide picture in Zoom leaves bands of the box above and below it.
            Start(WritePicture("cam/steel/a.png", 800, 100, ImageFormat.Png));
            // Read after loading, since the readout positions depend on the box's current size.
            Size box = Get<PictureBox>("pictureBoxMain").ClientSize;

            // The centre of the box falls on the picture, so the readout shows.
            MouseMove(box.Width / 2, box.Height / 2);
            Assert.True(Get<Label>("labelPixelIntensity").Visible);
            // The top row lies in the empty band above the picture, so all three readout labels
            // hide.
            MouseMove(box.Width / 2, 0);
            Assert.False(Get<Label>("labelPixelPosition").Visible);
            Assert.False(Get<Label>("labelPixelColor").Visible);
            Assert.False(Get<Label>("labelPixelIntensity").Visible);
        }

        [Fact]
        public void ExportSavesTheShownPictureToTheChosenFile()
        {
            Start(WritePicture("cam/steel/a.png", 30, 20, ImageFormat.Png));
            string file = Path.Combine(m_sDirectory, "exported.jpeg");
            // Setting the file name beforehand means the dialog only has to be confirmed.
            Get<SaveFileDialog>("saveFileDialogExport").FileName = file;

            // The user presses Save in the dialog once it is shown.
            Timer timer = new Timer { Interval = 200 };
            // The dialog blocks inside the button click, so the timer is started first and fires
            // while the dialog's own message loop runs.
            timer.Tick += (sender, e) =>
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form != m_Host && form.AcceptButton != null)
                    {
                        // Stopped before the click so the dialog is confirmed only once.
                        timer.Stop();
                        ((Button)form.AcceptButton).PerformClick();
                        return;
                    }
                }
            };
            timer.Start();
            Click("buttonExport");

            // A size of 30 by 20 shows that the saved file holds the shown picture.
            using (Image image = Image.FromFile(file))
                Assert.Equal(new Size(30, 20), image.Size);
        }

        [Fact]
        public void ClipboardGetsTheShownPicture()
        {
            Start(WritePicture("cam/steel/a.png", 30, 20, ImageFormat.Png));
            Clipboard.Clear();
            Click("buttonClipboard");
            Assert.True(Clipboard.ContainsImage());
        }

        [Fact]
        public void PickingAGroupShowsItsFirstPictureAndTheOtherListsFollow()
        {
            Start(WritePicture("cam/steel/a.png", 8, 8, ImageFormat.Png), WritePicture("cam/steel/b.png", 8, 8, ImageFormat.Png),
                WritePicture("scan/alloy/c.png", 8, 8, ImageFormat.Png));
            ComboBox groups = Get<ComboBox>("comboBoxGroup");
            // Groups are listed in order of first appearance, each with the number of pictures it
            // holds.
            Assert.Equal(new[] { "steel (2)", "alloy (1)" }, new[] { groups.Items[0].ToString(), groups.Items[1].ToString() });

            // Picking alloy jumps to its first picture, the third overall, and narrows the source
            // and name lists to that picture.
            groups.SelectedIndex = 1;
            Assert.Equal("c", Text("labelName"));
            Assert.Equal("3 из 3", Text("labelIndex"));
            Assert.Equal("scan (1)", Text("comboBoxSource"));
            Assert.Equal("c (1)", Text("comboBoxName"));
        }

        [Fact]
        public void NamesAreCountedAndNextMovesTheListsWithoutAPick()
        {
            // Two files share the name a under different groups and sources.
            Start(WritePicture("cam/steel/a.png", 8, 8, ImageFormat.Png), WritePicture("scan/alloy/a.png", 8, 8, ImageFormat.Png));
            // Equal names merge into one entry whose count is 2.
            Assert.Single(Get<ComboBox>("comboBoxName").Items);
            Assert.Equal("a (2)", Text("comboBoxName"));

            // Selecting "a" again as a pick would go back to the first picture.
            Click("buttonNext");
            // Next reaches the second a, and the source and group lists switch to its values while
            // the name list stays on the same entry.
            Assert.Equal("2 из 2", Text("labelIndex"));
            Assert.Equal("scan (1)", Text("comboBoxSource"));
            Assert.Equal("alloy (1)", Text("comboBoxGroup"));
        }

        [Fact]
        public void TheHostWindowClosesWhenTheControlAllowsIt()
        {
            Start(WritePicture("cam/steel/a.png", 8, 8, ImageFormat.Png));
            m_Host.Close();
            // Close runs the control's closing check and then OnFormClosed; a disposed window
            // shows that nothing cancelled the close.
            Assert.True(m_Host.IsDisposed);
        }
    }
}
