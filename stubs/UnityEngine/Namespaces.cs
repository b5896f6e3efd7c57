// Stand-in for the game engine: namespaces the scripts name only in `using` lines.
namespace UnityEngine.Video { internal class VideoHolder { } }
namespace UnityEngine.Networking { internal class NetworkingHolder { } }
namespace UnityEngine.SceneManagement { internal class SceneManagementHolder { } }
