// Stand-in for the Windows shell's link object (COM: IShellLink, ShellLink), which Mono lacks.
// Compiled instead of src/ShellLink.cs off Windows. Save writes a plain text file at the link's
// path that holds the target path; it is no real .lnk file.
using System;
using System.IO;
using System.Runtime.InteropServices.ComTypes;

namespace WhyAutoReg
{
    public interface IShellLink
    {
        void SetPath(string pszFile);
    }

    public class ShellLink : IShellLink, IPersistFile
    {
        private string _path = string.Empty;

        public void SetPath(string pszFile)
        {
            _path = pszFile;
        }

        public void Save(string pszFileName, bool fRemember)
        {
            File.WriteAllText(pszFileName, _path);
        }

        public void GetClassID(out Guid pClassID) { throw new NotSupportedException(); }
        public int IsDirty() { throw new NotSupportedException(); }
        public void Load(string pszFileName, int dwMode) { throw new NotSupportedException(); }
        public void SaveCompleted(string pszFileName) { throw new NotSupportedException(); }
        public void GetCurFile(out string ppszFileName) { throw new NotSupportedException(); }
    }
}
