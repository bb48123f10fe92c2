// Small builders the scenes and prefabs share: plain objects, placeholder art and sound, UI parts.
using System;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    public static class Make
    {
        /// <summary>
        /// Builds a bare named object; with no parent it stays at the scene root, where the local
        /// position is also the world position.
        /// </summary>
        public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
        {
            var go = new GameObject(name);
            if (parent != null)
                go.transform.SetParent(parent);
            // The position is set after SetParent, so x, y and z are offsets from the parent
            // whatever world position SetParent kept.
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        /// <summary>
        /// Has no z parameter, so everything made through it, including Text, Image and Button,
        /// sits at local z 0.
        /// </summary>
        public static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component
        {
            return Obj(name, parent, x, y).AddComponent<T>();
        }

        // A prefab: built outside every scene, never started, only copied by Instantiate.
        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            // The previous flag is restored rather than cleared. A Prefab built inside another's
            // build, as ParticlesPrefab is inside the Bullet prefab in LaunchScreen, leaves the
            // flag set until the outer build ends, and finally restores it even if build throws.
            bool was = PlayerLoop.buildingPrefabs;
            PlayerLoop.buildingPrefabs = true;
            try
            {
                var go = new GameObject(name);
                // Everything build adds is made while the flag is set.
                build(go);
                return go;
            }
            finally
            {
                PlayerLoop.buildingPrefabs = was;
            }
        }

        // Placeholder art and sound: blank, known only by name.
        public static Sprite Sprite(string name) => new Sprite { name = name };

        /// <summary>
        /// Length defaults to half a second; the music clips in Boot pass 60 and 20.
        /// </summary>
        public static AudioClip Clip(string name, float length = 0.5f) => new AudioClip { name = name, length = length };

        public static Camera Camera()
        {
            Camera camera = Add<Camera>("Main Camera");
            // Placed at z -10 behind the z 0 plane the builders use, looking along +z at it.
            camera.transform.position = new Vector3(0, 0, -10);
            return camera;
        }

        public static Canvas Canvas() => Add<Canvas>("Canvas");

        public static Text Text(string name, Transform parent, string text = "", float x = 0, float y = 0)
        {
            Text t = Add<Text>(name, parent, x, y);
            t.text = text;
            return t;
        }

        public static Image Image(string name, Transform parent, float x = 0, float y = 0)
        {
            Image image = Add<Image>(name, parent, x, y);
            image.sprite = Sprite(name);
            return image;
        }

        // A UI button whose click the scene wires to a method.
        public static Button Button(string name, Transform parent, UnityAction onClick)
        {
            // The button shares the Image's object, so it has a graphic to show.
            Button button = Image(name, parent).gameObject.AddComponent<Button>();
            button.onClick.AddListener(onClick);
            return button;
        }

        public static BoxCollider2D Box(GameObject go, float width, float height, bool trigger = false, float offsetX = 0, float offsetY = 0)
        {
            var box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(width, height);
            box.offset = new Vector2(offsetX, offsetY);
            box.isTrigger = trigger;
            return box;
        }

        // A world button: a sprite with a collider the pointer taps, and the two-sprite ToggleButton.
        public static ToggleButton Toggle(string name, Transform parent, float x, float y, string setting = "", bool saved = false, bool returns = true)
        {
            GameObject go = Obj(name, parent, x, y);
            go.AddComponent<SpriteRenderer>();
            // A centred 1 by 1 solid collider is the area a tap hits.
            Box(go, 1, 1);
            var button = go.AddComponent<ToggleButton>();
            button.settingName = setting;
            button.isAttritube = saved;
            button.returns = returns;
            // Only settingName, isAttritube and returns vary per call; the 0.2 returnDelay is the
            // same for every world button.
            button.returnDelay = 0.2f;
            // A button named Music gets the sprites "Music on" and "Music off".
            button.spriteOn = Sprite(name + " on");
            button.spriteOff = Sprite(name + " off");
            return button;
        }

        public static ParticleSystem Particles(string name, Transform parent = null, float duration = 1)
        {
            var particles = Add<ParticleSystem>(name, parent);
            // main is a struct handle in Unity; setting duration on this copy still changes the
            // particle system.
            var main = particles.main;
            main.duration = duration;
            return particles;
        }

        public static GameObject ParticlesPrefab(string name, float duration = 1) => Prefab(name, go =>
        {
            var main = go.AddComponent<ParticleSystem>().main;
            main.duration = duration;
        });

        // Placeholder skeleton art: bones as the scripts name them, and animations with their events.
        public static SkeletonAnimation Skeleton(GameObject go, SkeletonData data, string animation = null, bool loop = true)
        {
            var skeleton = go.AddComponent<SkeletonAnimation>();
            skeleton.skeletonData = data;
            // Without an animation name, startingAnimation and startingLoop keep their defaults
            // and loop is ignored; IntroHero takes this path.
            if (animation != null)
            {
                skeleton.startingAnimation = animation;
                skeleton.startingLoop = loop;
            }
            // Initialize runs last so it sees the data and any starting animation set above.
            skeleton.Initialize();
            return skeleton;
        }
    }
}
