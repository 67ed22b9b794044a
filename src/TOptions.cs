using System.IO;
using System.Xml.Serialization;

namespace AtomMediaVisualizer
{
    /// <summary>
    /// The control's options, kept as XML in the options file. No code reads an option yet, so it
    /// holds none.
    /// </summary>
    public class TOptions
    {
        public void SaveOptions(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (StreamWriter writer = new StreamWriter(path))
            {
                new XmlSerializer(typeof(TOptions)).Serialize(writer, this);
            }
        }

        /// <summary>
        /// A missing file leaves the options as they are.
        /// </summary>
        public void LoadOptions(string path)
        {
            if (!File.Exists(path))
                return;
            using (StreamReader reader = new StreamReader(path))
            {
                new XmlSerializer(typeof(TOptions)).Deserialize(reader);
            }
        }
    }
}
