/*
 * Holds rarity-indexed sprite lists; each getter casts the RarityType to an index into its list.
 */
namespace Scenes.Deck
{
    using Core;
    using Shared;
    using System.Collections.Generic;
    using UnityEngine;

    public class DeckAssets : MonoBehaviour
    {
        [SerializeField] List<Sprite> frames;
        [SerializeField] List<Sprite> subFrames;
        [SerializeField] List<Sprite> bgs;
        [SerializeField] List<Sprite> weaponBgs;
        [SerializeField] List<Sprite> statusBgs;
        
        public Sprite GetFrame(RarityType rarityType) => frames[(int)rarityType];
        public Sprite GetSubFrame(RarityType rarityType) => subFrames[(int)rarityType];
        /// <summary>
        /// GetWeaponFrame and GetWeaponBg read one slot past the rarity index, so a rarity cast to
        /// 2 reads entry 3; subFrames and weaponBgs need one more entry than the highest rarity
        /// index.
        /// </summary>
        public Sprite GetWeaponFrame(RarityType rarityType) => subFrames[(int)rarityType+1];
        public Sprite GetBg(RarityType rarityType) => bgs[(int)rarityType];
        public Sprite GetWeaponBg(RarityType rarityType) => weaponBgs[(int)rarityType+1];
        public Sprite GetStatusBg(RarityType rarityType) => statusBgs[(int)rarityType];
    }
}
