/*
 * Tests MaterialPropertyOverride, which writes property overrides into the renderers'
 * MaterialPropertyBlocks, and also tests effect placement by ParticleSystemManager,
 * CinemachinePlaySpeed and SpriteSheet lookup. Make builds an inactive object with one renderer
 * and one material, adds the override component with a single MaterialOverride, and only then
 * activates the object so the component is enabled with everything in place. The tests then read
 * back each slot's property block, advance time with Application.RunFrame, and use reflection to
 * set private serialized fields and call Reset.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Playables;
using Xunit;
using V = LoG.MaterialPropertyOverride.ShaderPropertyValue;

namespace LoG.Tests
{
	public class RenderingTests
	{
		/// <summary>
		/// Used to reach private instance members by reflection: serialized fields and the Reset
		/// method.
		/// </summary>
		const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

		// An override component on its own object, over one material with _C, _F = 0, _V and _T.
		static MaterialPropertyOverride Make(out Renderer renderer, float startTime, float timeScale, MaterialPropertyOverrideAsset asset, params V[] values)
		{
			// Time.timeScale is global, so it is reset each time a component is built.
			Time.timeScale = 1;
			var material = new Material(new Shader());
			material.SetColor("_C", new Color(0, 0, 0, 1));
			material.SetFloat("_F", 0);
			material.SetVector("_V", default);
			material.SetTexture("_T", null);
			var go = new GameObject("Fx");
			// The object stays inactive while it is set up, so enabling happens at SetActive(true)
			// after the renderers and overrides are filled in.
			go.SetActive(false);
			renderer = go.AddComponent<Renderer>();
			renderer.sharedMaterials = new[] { material };
			var mpo = go.AddComponent<MaterialPropertyOverride>();
			mpo.Renderers.Add(renderer);
			var materialOverride = new MaterialPropertyOverride.MaterialOverride { Active = true, Material = material, PropertyOverrideAsset = asset, StartTime = startTime, TimeScale = timeScale };
			materialOverride.PropertyOverrides.AddRange(values);
			mpo.MaterialOverrides.Add(materialOverride);
			go.SetActive(true);
			return mpo;
		}

		/// <summary>
		/// A float override of _F, the property the blend tests watch.
		/// </summary>
		static V F(float value) => new V { PropertyName = "_F", Type = ShaderPropertyType.Float, FloatValue = value };

		static MaterialPropertyBlock Block(Renderer renderer, int slot = 0)
		{
			var block = new MaterialPropertyBlock();
			// Reads the block set on one material slot; an empty block means nothing was applied
			// there.
			renderer.GetPropertyBlock(block, slot);
			return block;
		}

		[Fact]
		public void EnabledOverrideFillsSlotBlockOwnOverAsset()
		{
			var asset = ScriptableObject.CreateInstance<MaterialPropertyOverrideAsset>();
			// A property the material lacks is skipped, and the entries after it still apply.
			var assetOverrides = new List<V> { new V { PropertyName = "_Missing", Type = ShaderPropertyType.Float }, F(7),
				new V { PropertyName = "_V", Type = ShaderPropertyType.Vector, VectorValue = new Vector4(1, 2, 3, 4) } };
			// The asset's list is private, so it is set by reflection and kept in hand to check
			// later that applying leaves it unchanged.
			typeof(MaterialPropertyOverrideAsset).GetField("_propertyOverrides", Private).SetValue(asset, assetOverrides);
			var texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
			var mpo = Make(out Renderer renderer, 0, 1, asset, F(4),
				new V { PropertyName = "_C", Type = ShaderPropertyType.Color, ColorValue = new Vector4(1, 0.5f, 0.25f, 1) },
				new V { PropertyName = "_T", Type = ShaderPropertyType.TexEnv, TextureValue = texture });

			MaterialPropertyBlock block = Block(renderer);
			// The component's 4 wins over the asset's 7 for _F, while _V comes from the asset
			// because the component does not set it.
			Assert.Equal(4f, block.GetFloat("_F"));
			Assert.Equal(new Vector4(1, 2, 3, 4), block.GetVector("_V"));
			Assert.Equal(new Vector4(1, 0.5f, 0.25f, 1), block.GetVector("_C"));
			Assert.Same(texture, block.GetTexture("_T"));
			// Applying neither adds to nor removes from the asset's list, even with its skipped
			// entry.
			Assert.Equal(3, assetOverrides.Count);

			// Deactivating the override and calling Apply empties the block, and disabling the
			// component empties it too.
			mpo.MaterialOverrides[0].Active = false;
			mpo.Apply();
			Assert.True(Block(renderer).isEmpty);
			mpo.MaterialOverrides[0].Active = true;
			mpo.enabled = false;
			Assert.True(Block(renderer).isEmpty);
		}

		[Fact]
		public void EverySlotSharingOneMaterialIsOverridden()
		{
			var mpo = Make(out Renderer renderer, 0, 1, null, F(4));
			// Both slots now use the same material, and after Apply the second slot gets the
			// override as well.
			renderer.sharedMaterials = new[] { renderer.sharedMaterials[0], renderer.sharedMaterials[0] };
			mpo.Apply();
			Assert.Equal(4f, Block(renderer, 1).GetFloat("_F"));
		}

		[Fact]
		public void InstantiatedOverrideDrivesOnlyItsOwnRenderer()
		{
			var prefab = Make(out Renderer prefabRenderer, 0, 1, null, F(4));
			prefab.gameObject.SetActive(false);

			// Instantiate copies the component; the copy's Renderers must point to its own
			// renderer and its override entries must be separate objects.
			var copy = Object.Instantiate(prefab);
			copy.gameObject.SetActive(true);

			Assert.Same(copy.GetComponent<Renderer>(), copy.Renderers[0]);
			Assert.NotSame(prefab.MaterialOverrides[0], copy.MaterialOverrides[0]);
			Assert.Equal(4f, Block(copy.GetComponent<Renderer>()).GetFloat("_F"));
			// Deactivating the prefab emptied its block, and activating the copy does not write to
			// it.
			Assert.True(Block(prefabRenderer).isEmpty);
		}

		[Fact]
		public void PlayBlendsFromMaterialTowardOverrideThenHolds()
		{
			var mpo = Make(out Renderer renderer, 0, 1, null, F(4));
			mpo.Play();
			Application.RunFrame(0.25f);
			// The blend runs from the material's 0 toward 4 over one second, so after 0.25 s _F =
			// 4 * 0.25 = 1.
			Assert.Equal(1f, Block(renderer).GetFloat("_F"), 4);
			for (int i = 0; i < 5; i++)
			{
				Application.RunFrame(0.25f);
			}
			// After 1.5 s of frames, Time is clamped at 1 and _F holds at the override value.
			Assert.Equal(1f, mpo.Time);
			Assert.Equal(4f, Block(renderer).GetFloat("_F"), 4);

			mpo.Stop();
			Application.RunFrame(0.25f);
			// Stop sets Time to 0 and writes the material's own value 0 rather than emptying the
			// block; only Clear empties it.
			Assert.Equal(0f, mpo.Time);
			Assert.Equal(0f, Block(renderer).GetFloat("_F"));
			mpo.Clear();
			Assert.True(Block(renderer).isEmpty);
		}

		[Fact]
		public void OverrideStartTimeDelaysAndTimeScaleSpeedsBlend()
		{
			var mpo = Make(out Renderer renderer, 0.5f, 2, null, F(4));
			mpo.Play();
			var seen = new List<float>();
			for (int i = 0; i < 5; i++)
			{
				Application.RunFrame(0.25f);
				seen.Add(Block(renderer).GetFloat("_F"));
			}
			// With StartTime 0.5 and TimeScale 2, Time reaches 0.25, 0.5, 0.75, 1, 1; the values
			// fit a factor of clamp((Time - 0.5) * 2, 0, 1), which gives 0, 0, 0.5, 1, 1, and _F =
			// 4 * factor.
			Assert.Equal(new[] { 0f, 0f, 2f, 4f, 4f }, seen);
			Assert.Equal(1f, mpo.Time);
		}

		[Fact]
		public void LoopingPlayWrapsKeepingOvershoot()
		{
			var mpo = Make(out Renderer renderer, 0, 1, null, F(4));
			mpo.Play(true);
			for (int i = 0; i < 3; i++)
			{
				Application.RunFrame(0.375f);
			}
			// Three frames of 0.375 s add up to 1.125; looping wraps to 0.125 and keeps the
			// overshoot, so _F = 4 * 0.125 = 0.5.
			Assert.Equal(0.125f, mpo.Time);
			Assert.Equal(0.5f, Block(renderer).GetFloat("_F"), 4);
			Assert.True(mpo.UpdateTime);
		}

		[Fact]
		public void ResetTakesLodRenderersAndPopulateRefusesOver100()
		{
			var root = new GameObject("Lod");
			var mesh = new GameObject("Mesh", typeof(Renderer));
			mesh.transform.SetParent(root.transform);
			root.AddComponent<LODGroup>().SetLODs(new[] { new LOD(0.5f, new[] { mesh.GetComponent<Renderer>() }) });
			var mpo = root.AddComponent<MaterialPropertyOverride>();
			// Reset is private and is called by reflection; with an LODGroup present, it takes the
			// renderers listed in the group's LODs.
			typeof(MaterialPropertyOverride).GetMethod("Reset", Private).Invoke(mpo, null);
			Assert.Equal(new[] { mesh.GetComponent<Renderer>() }, mpo.Renderers);

			for (int i = 0; i < 99; i++)
			{
				new GameObject("R", typeof(Renderer)).transform.SetParent(root.transform);
			}
			// The 99 new renderers plus the LOD mesh make 100, which Populate accepts; one more
			// makes the next Populate leave Renderers empty.
			mpo.Populate();
			Assert.Equal(100, mpo.Renderers.Count);
			new GameObject("R", typeof(Renderer)).transform.SetParent(root.transform);
			mpo.Populate();
			Assert.Empty(mpo.Renderers);
		}

		[Fact]
		public void PlayEffectFollowsOrPlacesAndEverySystemDestroysOnStop()
		{
			var prefab = new GameObject("Fx", typeof(ParticleSystem));
			prefab.transform.localPosition = Vector3.up;
			prefab.transform.localRotation = Quaternion.Euler(0, 90, 0);
			var sparks = new GameObject("Sparks", typeof(ParticleSystem));
			sparks.transform.SetParent(prefab.transform);
			sparks.SetActive(false);
			Resources.Register("Fx", prefab);
			var target = new GameObject("Target").transform;
			target.position = new Vector3(10, 0, 0);
			target.rotation = Quaternion.Euler(0, 90, 0);
			target.localScale = new Vector3(2, 2, 2);
			var manager = new ParticleSystemManager();
			ParticleSystem source = prefab.GetComponent<ParticleSystem>();

			ParticleSystem followed = manager.PlayEffect(source, target);
			Assert.Same(target, followed.transform.parent);
			// A followed effect is parented to the target, and the prefab's offset (0, 1, 0) is
			// applied in target space at scale 2, giving world position (10, 2, 0).
			Assert.True(followed.transform.position == new Vector3(10, 2, 0));
			// The prefab's 90-degree yaw plus the target's 90-degree yaw turns forward to -Z.
			Assert.True(followed.transform.rotation * Vector3.forward == new Vector3(0, 0, -1));
			// A followed effect holds the prefab's rotation once, with or without the offset.
			Assert.True(manager.PlayEffect(source, target, true).transform.rotation * Vector3.forward == new Vector3(0, 0, -1));

			ParticleSystem placed = manager.PlayEffect(source, target, false, false);
			Assert.Null(placed.transform.parent);
			// A placed effect has no parent and sits at the target's position plus the unscaled
			// offset, (10, 1, 0); it takes the target's scale, and without the third flag it takes
			// only the target's rotation, so forward is +X.
			Assert.True(placed.transform.position == new Vector3(10, 1, 0));
			Assert.True(placed.transform.localScale == new Vector3(2, 2, 2));
			Assert.True(placed.transform.rotation * Vector3.forward == Vector3.right);
			Assert.True(manager.PlayEffect(source, target, true, false).transform.rotation * Vector3.forward == new Vector3(0, 0, -1));

			ParticleSystem[] systems = placed.GetComponentsInChildren<ParticleSystem>(true);
			// The inactive child system is found too, because includeInactive is true.
			Assert.Equal(2, systems.Length);
			systems[1].Stop();
			Assert.True(systems[1].gameObject == null);
			placed.Stop();
			Assert.True(placed == null);
			// Stopping either system destroys its own object, while the source prefab's stop
			// action stays None, so only the spawned copies are set to destroy on stop.
			Assert.Equal(ParticleSystemStopAction.None, source.main.stopAction);
		}

		[Fact]
		public void PlaySpeedSetsRootPlayableSpeedOnAwake()
		{
			var camera = new GameObject("Cutscene");
			camera.SetActive(false);
			var director = camera.AddComponent<PlayableDirector>();
			// The private speed is set while the object is inactive, so the value is already 0.5
			// when the component wakes on activation and applies it to the director's root
			// playable.
			typeof(CinemachinePlaySpeed).GetField("_playSpeed", Private).SetValue(camera.AddComponent<CinemachinePlaySpeed>(), 0.5f);
			camera.SetActive(true);
			Assert.Equal(0.5, director.playableGraph.GetRootPlayable(0).GetSpeed());
		}

		[Fact]
		public void GetSpriteFindsFirstOfThatName()
		{
			var sheet = ScriptableObject.CreateInstance<SpriteSheet>();
			var first = new Sprite { name = "Coin" };
			sheet.Sprites.AddRange(new[] { new Sprite { name = "Gem" }, first, new Sprite { name = "Coin" } });
			// Of the two sprites named Coin, the earlier one in the list is returned, and a name
			// that is not there gives null.
			Assert.Same(first, sheet.GetSprite("Coin"));
			Assert.Null(sheet.GetSprite("Key"));
		}
	}
}
