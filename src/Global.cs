/*
 * Shared storage names for the options file and its container, plus one static save device.
 */
using EasyStorage;

namespace Game
{
    public class Global
    {
        public Global(){}
        public static string fileName_options = "plasmamania_options";
        public static string containerName = "plasmamania";

        public static IAsyncSaveDevice SaveDevice;
    }
}
