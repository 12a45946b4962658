// Stand-in for the licensing server that registers and upgrades accounts. It always refuses: its
// answer is a refusal that names the key it was sent, so it can never equal that key.
using System.Linq;

namespace UnityEngine.Networking
{
    internal static class LicenceServer
    {
        internal const string Host = "licensing.example";

        internal static string Answer(WWWForm form) =>
            "Refused: no licence for " + form.fields.LastOrDefault(f => f.Key == "key").Value;
    }
}
