// Stand-in for Unity's engine (UnityEngine.SceneManagement): the namespace the scripts import; nothing in it is called.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
