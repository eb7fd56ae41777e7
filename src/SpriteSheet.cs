/*
 * Asset that holds sprite-packing settings (shape and border padding, extrude, packing algorithm)
 * and the packed sprite list, each exposed read-only. The settings are editable in the Inspector
 * but the list is hidden. GetSprite finds a sprite by name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace LoG
{
	[CreateAssetMenu(fileName = "SpriteSheet", menuName = "LoG/Sprite Sheet")]
	public class SpriteSheet : ScriptableObject
	{
		public int ShapePadding
		{
			get
			{
				return _shapePadding;
			}
		}

		public int BorderPadding
		{
			get
			{
				return _borderPadding;
			}
		}

		public int Extrude
		{
			get
			{
				return _extrude;
			}
		}

		public SpriteSheetPackingAlgorithm PackingAlgorithm
		{
			get
			{
				return _packingAlgorithm;
			}
		}
		
		/// <summary>
		/// Returns the stored list itself, so changes made by callers alter the asset's data.
		/// </summary>
		public List<Sprite> Sprites
		{
			get
			{
				return _sprites;
			}
		}

		[SerializeField]
		private int _shapePadding = 2;

		[SerializeField]
		private int _borderPadding = 0;

		[SerializeField]
		private int _extrude = 0;

        [SerializeField]
        private SpriteSheetPackingAlgorithm _packingAlgorithm = SpriteSheetPackingAlgorithm.MaxRects;
        
		[SerializeField]
		[HideInInspector]
		[FormerlySerializedAs("Sprites")]
		private List<Sprite> _sprites = new List<Sprite>();

		public Sprite GetSprite(string spriteName)
		{
			// Linear scan: the first match wins when names repeat, and the result is null when
			// none match.
			foreach (var sprite in Sprites)
			{
				if (sprite.name == spriteName)
				{
					return sprite;
				}
			}

			return null;
		}
	}
}
