using System.IO;

namespace TelneBex.Extract
{
    public static class Extract
    {
        /// <summary>
        /// Makes sure the shared library folder exists. The catalogues and the library's parameter
        /// data in it come from the Database Manager program.
        /// </summary>
        public static void ExtractDatabases()
        {
            Directory.CreateDirectory(@"C:\Users\Public\SharedLibrary");
        }
    }
}
