// Placeholders for two namespaces that the scripts only name in a using: UnityEngine.Audio (the
// audio mixer) and UnityTemplateProjects (the project template's camera script). Both are empty.
namespace UnityEngine.Audio
{
    public class AudioMixer { }
}

namespace UnityTemplateProjects
{
    public class SimpleCameraController { }
}
