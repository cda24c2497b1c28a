/*
 * Data holder for a clerk's identity, text and portrait sprites. Clerk fills it from a preset, and
 * ClothesChange decides whether second-outfit dialogue gets loaded.
 */
using UnityEngine;

namespace SolroVio
{
    public class ClerkData
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string Introduction { get; set; }
        public Sprite[] Sprites { get; set; }
        public bool ClothesChange { get; set; }
    }
}
