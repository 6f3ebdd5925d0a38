// Stand-in for the engine's UI module (UnityEngine.UI), not rebuilt: the state the game's scripts
// set, which nothing draws here.
using UnityEngine;

namespace UnityEngine.UI {
    public class Text : Behaviour {
        public string text;
    }

    public class Image : Behaviour {
        public float fillAmount = 1;
    }

    public class RawImage : Behaviour {
        public float alpha = 1;

        // With no frames drawn here, the fade ends at once.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) {
            this.alpha = alpha;
        }
    }

    public class Mask : Behaviour {
        public bool showMaskGraphic = true;
    }

    public class Button : Behaviour {
        public static Button selected;

        public void Select() {
            selected = this;
        }
    }
}
