// Stand-in for the StartApp ad SDK, not rebuilt: it keeps which banners show and draws none.
using System.Collections.Generic;

namespace StartApp {
    public static class StartAppWrapper {
        public enum BannerType { AUTOMATIC }
        public enum BannerPosition { BOTTOM }

        public static bool initialized;
        private static readonly HashSet<BannerPosition> banners = new HashSet<BannerPosition>();

        public static void init() {
            initialized = true;
        }

        public static void addBanner(BannerType type, BannerPosition position) {
            banners.Add(position);
        }

        public static bool checkIfBannerExists(BannerPosition position) {
            return banners.Contains(position);
        }

        public static void removeBanner(BannerPosition position) {
            banners.Remove(position);
        }

        public static void Reset() {
            initialized = false;
            banners.Clear();
        }
    }
}
