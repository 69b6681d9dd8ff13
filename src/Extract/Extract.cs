using System.IO;
using System.Reflection;

namespace TelneBex.Extract
{
    public static class Extract
    {
        /// <summary>
        /// Makes sure the shared library folder exists and copies into it the database files
        /// shipped in the Databases folder beside the add-in that it lacks.
        /// </summary>
        public static void ExtractDatabases()
        {
            string library = @"C:\Users\Public\SharedLibrary";
            string shipped = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Databases");

            Directory.CreateDirectory(library);
            if (!Directory.Exists(shipped)) return;

            foreach (string file in Directory.GetFiles(shipped))
            {
                string target = library + "\\" + Path.GetFileName(file);
                if (!File.Exists(target))
                {
                    File.Copy(file, target);
                }
            }
        }
    }
}
