// A plain stand-in for Windows Script Host's COM library, which has no package and no COM here.
// It declares only what ShortcutHelper calls, so the library compiles. On Windows the shell object
// comes from COM activation; here no class implements these, so making a shortcut fails and is
// logged.
namespace IWshRuntimeLibrary
{
    public interface WshShell
    {
        object CreateShortcut(string pathLink);
    }

    public interface IWshShortcut
    {
        string TargetPath { get; set; }

        string Arguments { get; set; }

        string IconLocation { get; set; }

        void Save();
    }
}
