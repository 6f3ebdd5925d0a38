// Stand-in for the Unity Ads service (UnityEngine.Advertisements), not rebuilt: a video is ready
// once the service is initialised, and showing one only counts it.
namespace UnityEngine.Advertisements {
    public static class Advertisement {
        public static bool isInitialized;
        public static int shown;

        public static void Initialize(string gameId, bool testMode) {
            isInitialized = true;
        }

        public static bool IsReady(string placementId) {
            return isInitialized;
        }

        public static void Show(string placementId) {
            shown++;
        }

        public static void Reset() {
            isInitialized = false;
            shown = 0;
        }
    }
}
