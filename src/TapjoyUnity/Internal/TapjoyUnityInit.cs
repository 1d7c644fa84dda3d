/*
 * On the first Awake in the process, installs the Android API binding and connects Unity's scene
 * events and scene queries to UnityDependency. Wrap converts each Scene into a SceneCompat. Later
 * instances skip this setup, so the handlers are attached only once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TapjoyUnity.Internal
{
    //The class makes sure Init is setup so that we have a GameObject
    //in the Scene at all times so that correct callbacks are always
    //fired.
    public sealed class TapjoyUnityInit : MonoBehaviour
    {
        /// <summary>
        /// Static, so it is shared by every instance and outlives scene loads.
        /// </summary>
        private static bool initialized = false;

        void Awake()
        {
            if (!initialized)
            {
                initialized = true;

                ApiBindingAndroid.Install();
                SceneManager.activeSceneChanged +=
                    (oldScene, newScene) => UnityDependency.OnActiveSceneChanged(Wrap(oldScene), Wrap(newScene));
                SceneManager.sceneLoaded +=
                    (scene, mode) => UnityDependency.OnSceneLoaded(Wrap(scene), (int)mode);
                SceneManager.sceneUnloaded +=
                    (scene) => UnityDependency.OnSceneUnloaded(Wrap(scene));
                UnityDependency.sceneCount = () => SceneManager.sceneCount;
                UnityDependency.GetActiveScene = () => Wrap(SceneManager.GetActiveScene());
                UnityDependency.GetSceneAt = (index) => Wrap(SceneManager.GetSceneAt(index));
                UnityDependency.ToJson = JsonUtility.ToJson;
            }
        }

        /// <summary>
        /// Copies the scene's validity, build index, name and path alongside the scene itself.
        /// </summary>
        static Internal.UnityCompat.SceneCompat Wrap(UnityEngine.SceneManagement.Scene scene)
        {
            return new Internal.UnityCompat.SceneCompat(
                scene, scene.IsValid(), scene.buildIndex, scene.name, scene.path);
        }
    }
}
