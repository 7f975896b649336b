// Stand-in for the kill-feed ticker asset (namespace Ticker): AddItem shows a line for a number of
// seconds of game time (Time.time, so it pauses with Time.timeScale). Nothing is drawn; the host
// reads the lines that are showing through LiveItems. Lines belong to the scene that added them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ticker
{
    public static class Ticker
    {
        sealed class Item
        {
            public string text;
            public Color color;
            public float addedAt;
            public float expiresAt;
        }

        static readonly List<Item> items = new List<Item>();

        public static void AddItem(string text, float lifespan, Color color)
        {
            Prune();
            items.Add(new Item { text = text, color = color, addedAt = Time.time, expiresAt = Time.time + lifespan });
        }

        /// <summary>Host: the texts showing now, oldest first.</summary>
        public static IEnumerable<string> LiveItems
        {
            get
            {
                Prune();
                return items.Select(i => i.text).ToArray();
            }
        }

        /// <summary>Drops the lines whose time is up, and those of an earlier scene or run.</summary>
        static void Prune()
        {
            float now = Time.time;
            float sceneStart = now - Time.timeSinceLevelLoad;
            const float slack = 1e-3f;
            items.RemoveAll(i => now >= i.expiresAt || i.addedAt > now + slack || i.addedAt < sceneStart - slack);
        }
    }
}
