// Stand-in for the Unity engine: Resources.Load over plain files under Resources.Root (prefab
// layouts, PNG textures, WAV clips) and the asset types Texture2D, Sprite and AudioClip.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        public static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type[] kinds = { typeof(GameObject), typeof(Texture2D), typeof(Sprite), typeof(AudioClip) };
            foreach (Type kind in kinds)
            {
                string key = kind.Name + ":" + path;
                if (!systemTypeInstance.IsAssignableFrom(kind))
                {
                    continue;
                }
                if (!cache.ContainsKey(key))
                {
                    string file = Path.Combine(Root, path + (kind == typeof(GameObject) ? ".prefab" : kind == typeof(AudioClip) ? ".wav" : ".png"));
                    cache[key] = File.Exists(file) ? Read(kind, path, file) : null;
                }
                if (cache[key] != null)
                {
                    return cache[key];
                }
            }
            return null;
        }

        private static Object Read(Type kind, string path, string file)
        {
            if (kind == typeof(GameObject))
            {
                return Layout.Load(file);
            }
            if (kind == typeof(Sprite))
            {
                Texture2D texture = Load<Texture2D>(path);
                return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            if (kind == typeof(AudioClip))
            {
                // The clip holds only its name and no audio data is read, unlike a Unity
                // AudioClip.
                return new AudioClip { name = Path.GetFileNameWithoutExtension(file) };
            }
            byte[] header = new byte[24];
            using (FileStream stream = File.OpenRead(file))
            {
                stream.ReadExactly(header, 0, 24);
            }
            return new Texture2D(BigEndian(header, 16), BigEndian(header, 20)) { name = Path.GetFileNameWithoutExtension(file) };
        }

        private static int BigEndian(byte[] b, int at) => (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }

        public int height { get; private set; }
    }

    public class Sprite : Object
    {
        private Sprite()
        {
        }

        /// <summary>
        /// Only the texture's name is kept; the rect, the pivot and the texture itself are dropped,
        /// while Unity's Sprite keeps them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = texture.name };
    }

    public class AudioClip : Object
    {
        internal AudioClip()
        {
        }
    }
}
