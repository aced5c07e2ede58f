/*
 * Holds static lookups for level visuals: the level asset collection and backgrounds set by Init,
 * and caches of prefabs and textures loaded from Resources by path. Init must run before GetDecor
 * or GetFromTextureCache, since the caches are created there. GetDecor asks the asset collection
 * for a random decoration or obstacle for a theme and size, then loads the prefab or reuses it
 * from the cache. GetBackground builds the first background whose theme matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DashLegends
{
    public class Themes
    {
        public static Dictionary<string, UnityEngine.Object> decorationsCache;
        public static Dictionary<string, Texture2D> textureCache = null;

        public static Backgrounds levelBackgrounds;
        public static LevelAssets assets;


        private static bool isInitialized;

        /// <summary>
        /// Initializes the level asset collection and the backgrounds
        /// used to look up the assets of each theme
        /// </summary>
        public static void Init(LevelAssets assetsData, Backgrounds levelBg)
        {
            // Later calls are ignored, even after Dispose, because Dispose leaves this flag set.
            if (isInitialized)
            {
                return;
            }

            if (assetsData == null)
            {
                Debug.Log("ThemeManager received null Level Assets Data");
            }

            levelBackgrounds = levelBg;
            assets = assetsData;
            assets.Init();

            // The caches are created only here.
            textureCache = new Dictionary<string, Texture2D>();
            decorationsCache = new Dictionary<string, UnityEngine.Object>();

            isInitialized = true;
        }

        /// <summary>
        /// Gets a decoration asset from the level assets, returning it as a GameObject
        /// </summary>
        /// <param name="type">Decoration or obstacle</param>
        /// <param name="size">Decoration Size Category</param>
        /// <param name="theme">Level Theme. The resource will be randomly selected from available options from the given theme.</param>
        /// <returns>The loaded decoration, or null if none was found</returns>
        public static GameObject GetDecor(DecorationType type, DecorationSize size, LevelTheme theme)
        {
            LevelAsset asset = null;

            // Any other DecorationType leaves asset null, and the method returns null below.
            switch (type)
            {
                case DecorationType.DECORATIONS:
                    asset = assets.GetRandomDecoration(theme, size);
                    break;

                case DecorationType.OBSTACLES:
                    asset = assets.GetRandomObstacle(theme, size);
                    break;
            }

            if (asset == null)
            {
                return null;
            }

            UnityEngine.Object obj = null;
            // The cache is keyed by asset path. A failed load returns null without caching, so it
            // is tried again on the next call.
            if (!decorationsCache.ContainsKey(asset.path))
            {
                obj = Resources.Load(asset.path);

                if (obj == null)
                {
                    Debug.Log("Could not find Decoration: " + asset.path);
                    return null;
                }

                decorationsCache[asset.path] = obj;
            }
            else
            {
                obj = decorationsCache[asset.path];
            }

            // The cast throws InvalidCastException if the loaded object is not a GameObject.
            return (GameObject)obj;
        }


        public static Texture2D GetFromTextureCache(string path)
        {
            // Unlike decorations, a missing texture is cached as null, so later calls return null
            // without calling Resources.Load again.
            if (textureCache.ContainsKey(path))
            {
                return textureCache[path];
            }

            var texture = Resources.Load<Texture2D>(path);
            textureCache[path] = texture;

            return texture;
        }
        public static GameObject GetBackground(LevelTheme theme)
        {
            // Returns the first match in list order, passing its index to CreateBackground. Null
            // means no entry has this theme.
            for (int i = 0; i < levelBackgrounds.backgroundList.Count; i++)
            {
                if (levelBackgrounds.backgroundList[i].theme == theme)
                {
                    return levelBackgrounds.CreateBackground(i);
                }
            }
            return null;
        }
        public static string GetDecorSizeName(DecorationSize s)
        {
            // The enum member name is passed through UppercaseFirst.
            string name = Enum.GetName(typeof(DecorationSize), s);
            return name.UppercaseFirst();
        }

        public static string GetThemeName(LevelTheme t)
        {
            string name = Enum.GetName(typeof(LevelTheme), t);
            return name.UppercaseFirst();
        }

        public static Sprite GetIcon(string id)
        {
            // Loaded on every call and not cached.
            return Resources.Load<Sprite>("Textures/GUI/" + id);
        }

        public static void Dispose()
        {
            // Clears only the decoration cache; textures, assets and backgrounds stay.
            decorationsCache.Clear();
        }
    }
}
