/*
 * Holds one lazily created instance of a settings-like type, with load and save of that instance
 * to "<objectName>.xml" in DataLookup.DataDirectory. Before a load or save, the existing file is
 * copied to ".bak".
 */
using System.IO;
using System.Xml.Serialization;
using XmlDB;

namespace XmlDB
{
	public class SingletonObject : IXmlDBObject, IPostLoadObject
	{
		public void Save() { }
		public void Delete() { }
		public virtual void PostLoad() { }
		public virtual void PreSave() { }
	}


	public static class Singleton<T> where T : SingletonObject, new()
	{
		static T instance = new T();

		public static T Instance
		{
			get { return instance; }
		}


        static ExtendedXmlSerializer xmlSerializer = new ExtendedXmlSerializer();


        /// <summary>
        /// If the file does not exist, the default new T() stays in place. PostLoad runs only after
        /// a successful read.
        /// </summary>
        public static void LoadXml(string objectName)
        {
            string filename = Path.Combine(DataLookup.DataDirectory, objectName + ".xml");

            if (File.Exists(filename))
            {
                File.Copy(filename, filename + ".bak", true);

                using (FileStream fs = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    instance = (T)xmlSerializer.Deserialize(fs, typeof(T));
                    fs.Close();
                }

                instance.PostLoad();
            }
        }

        public static void SaveXml(string objectName)
        {
            string filename = Path.Combine(DataLookup.DataDirectory, objectName + ".xml");

            if (File.Exists(filename))
                File.Copy(filename, filename + ".bak", true);

            // File.Create truncates the existing file, which is why the backup copy is made first.
            using (FileStream fs = File.Create(filename))
            {
                xmlSerializer.Serialize(instance, fs);
                fs.Close();
            }
        }
	}
}
