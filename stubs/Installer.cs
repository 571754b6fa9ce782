using System.IO;

// Stand-in for the program's installer: the update-server stand-in's program/setup.exe is this
// assembly. Run, it only leaves "<its own path>.ran" beside itself, so a test can see it ran.
namespace Stubs
{
    static class Installer
    {
        static void Main(string[] args)
        {
            string self = typeof(Installer).Assembly.Location;
            File.WriteAllText(self + ".ran", "installed\n");
        }
    }
}
