/*
 * Turns each command-line path into a stored picture item, wraps the list in an unmanaged
 * collection, and hands that pointer, the executable's folder and a MiddleMan to a docked
 * MyUserControl before asking it to load the pictures. Closing asks the control first, and the
 * collection is freed only after the window has closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using AtomMediaVisualizer;
using AtomNET;

namespace Host
{
    /// <summary>
    /// The host program's part and no more: a window holding the control, and the picture files
    /// named on the command line attached as the pictures of the current spectrum.
    /// </summary>
    public class HostForm : Form
    {
        public readonly MyUserControl Visualizer = new MyUserControl();
        private readonly unsafe CItemForStorageCollection* m_pPictures;

        public unsafe HostForm(string[] files)
        {
            List<CItemForStorage> items = new List<CItemForStorage>();
            foreach (string file in files)
            {
                // The file's folder supplies Group and that folder's parent supplies Source, so
                // cam/steel/a.png yields group steel and source cam.
                DirectoryInfo group = new FileInfo(file).Directory;
                items.Add(new CItemForStorage
                {
                    Data = File.ReadAllBytes(file),
                    Name = Path.GetFileNameWithoutExtension(file),
                    Group = group.Name,
                    Source = group.Parent.Name,
                    Date = File.GetLastWriteTime(file),
                    Description = file
                });
            }
            m_pPictures = CItemForStorageCollection.Create(items);

            Visualizer.Dock = DockStyle.Fill;
            Visualizer.sExePath = Path.GetDirectoryName(Application.ExecutablePath) + Path.DirectorySeparatorChar;
            Visualizer.m_pMiddleMan = new MiddleMan();
            ClientSize = Visualizer.Size;
            Controls.Add(Visualizer);
            Visualizer.m_pPicturesCollection = m_pPictures;
            // Runs only after the collection is assigned, since it reads the pictures from it.
            Visualizer.UpdatePictureFromDocumentStorage();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // A false answer from the control cancels the close.
            e.Cancel = !Visualizer.ATOM_FormClosing();
            base.OnFormClosing(e);
        }

        protected override unsafe void OnFormClosed(FormClosedEventArgs e)
        {
            // Cleared before Free so the control never holds a pointer to released memory.
            Visualizer.m_pPicturesCollection = null;
            CItemForStorageCollection.Free(m_pPictures);
            base.OnFormClosed(e);
        }

        [STAThread]
        private static void Main(string[] args)
        {
            Application.Run(new HostForm(args));
        }
    }
}
