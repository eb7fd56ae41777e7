/*
 * Exercises scene loading and unloading, per-scene physics queries and the checks that cull
 * colliders against planes. Each scene test uses Start to build a CommandletLoader and bind a new
 * SceneLoadManager into it. It then registers an addressable scene whose contents come from a
 * build callback and drives each returned task to completion with Frames.Pump before asserting.
 * The culling tests need no loader: they create colliders directly and call ColliderVisibility.
 * Every test that starts a loader ends by calling Shutdown on it.
 */
using System;
using System.Linq;
using LoG.Core.Injection;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

namespace LoG.Tests
{
	public class SceneTests
	{
		/// <summary>
		/// Component with an injected Scene field, used to tell whether a created object went
		/// through the scene's injector.
		/// </summary>
		public class Probe : MonoBehaviour
		{
			[InjectField] public SceneObject Scene;
		}

		/// <summary>
		/// A collider subtype for which GetVisibilityFunction returns null, as the last check of
		/// the per-type culling test asserts.
		/// </summary>
		public class OddCollider : BoxCollider
		{
		}

		/// <summary>
		/// Each call makes a fresh loader whose root injector gets its own SceneLoadManager, so
		/// tests share no manager; callers must Shutdown the loader.
		/// </summary>
		static (CommandletLoader, SceneLoadManager) Start()
		{
			var loader = new CommandletLoader();
			loader.Initialize();
			return (loader, loader.Injector.BindAndInject(new SceneLoadManager()));
		}

		static AssetReferenceScene Register(Action<Scene> build)
		{
			// A new GUID key per call keeps each registration distinct even though all of them
			// point at the same scene path.
			string key = Guid.NewGuid().ToString();
			// build fills the scene when it loads; tests pass null where the contents don't
			// matter.
			Addressables.RegisterScene(key, "Assets/Level.unity", build);
			return new AssetReferenceScene(key);
		}

		[Fact]
		public void LoadSceneAtOffsetThenUnloadIt()
		{
			var (loader, manager) = Start();
			var progress = new Progress();
			// Ground sits at x 1 in the scene; loaded at offset x 10 with a 90° yaw, the test
			// expects world x 11 and yaw 90, so the offset moves the root and the rotation turns
			// it without swinging its position around the origin.
			var reference = Register(_ => new GameObject("Ground").transform.position = new Vector3(1, 0, 0));

			SceneObject level = Frames.Pump(manager.LoadSceneAsync(reference, new Vector3(10, 0, 0), new Vector3(0, 90, 0), loader.Injector, progress));
			Probe probe = level.CreateGameObject<Probe>("Probe");
			// A SceneObject wrapped straight around the same scene instance does not inject, so
			// Bare lands in the scene with a null Scene field.
			Probe bare = new SceneObject(level.SceneInstance).CreateGameObject<Probe>("Bare");

			Assert.True(level.IsLoaded);
			Assert.Equal(1f, progress.Value);
			Transform ground = level.GetRootGameObjects()[0].transform;
			Assert.Equal(11f, ground.position.x, 3);
			Assert.Equal(90f, ground.rotation.eulerAngles.y, 3);
			// The scene's injector is a child whose parent resolves to the loader's root injector.
			Assert.Same(loader.Injector, level.Injector.Container.TryResolve<Injector>(InjectSources.Parent));
			Assert.Same(level, probe.Scene);
			Assert.Same(probe, level.GetRootComponent<Probe>());
			Assert.Null(bare.Scene);
			Assert.Equal(level.Scene, bare.gameObject.scene);

			Frames.Pump(manager.UnloadSceneAsync(level));

			Assert.False(level.IsLoaded);
			// Unity's overloaded == reports the destroyed probe as null while the reference is
			// still held.
			Assert.True(probe == null);
			loader.Shutdown();
		}

		[Fact]
		public void UnloadSkipsStartupScenesAndBadReferencesLoadNothing()
		{
			var (loader, manager) = Start();
			// Scene index 0 is open at startup, not loaded by the manager; unloading it, alone or
			// in a batch, must leave it and its objects in place.
			var startup = new SceneObject(SceneManager.GetSceneAt(0));
			var kept = new GameObject("Kept").UnderScene(startup.Scene);
			SceneObject level = Frames.Pump(manager.LoadSceneAsync(Register(null), loader.Injector));

			// The batch mixes the startup scene with a loaded one, and only the loaded one goes
			// away.
			Frames.Pump(manager.UnloadScenesAsync(new[] { startup, level }));
			Frames.Pump(manager.UnloadSceneAsync(startup));

			Assert.True(startup.IsLoaded && kept.activeSelf);
			Assert.False(level.IsLoaded);
			// A key that was never registered yields a null SceneObject instead of an exception.
			Assert.Null(Frames.Pump(manager.LoadSceneAsync(new AssetReferenceScene("not a guid"), loader.Injector)));
			loader.Shutdown();
		}

		[Fact]
		public void LoadReportsIntoItsOwnProgressChild()
		{
			var (loader, manager) = Start();
			var progress = new Progress();
			// One idle child is added first; the load completes only its own child, so the total
			// ends at 0.5 rather than 1.
			progress.Add();

			Frames.Pump(manager.LoadSceneAsync(Register(null), loader.Injector, progress));

			Assert.Equal(0.5f, progress.Value);
			loader.Shutdown();
		}

		[Fact]
		public void RaycastsSeeOnlyTheirSceneInDistanceOrder()
		{
			var (loader, manager) = Start();
			var reference = Register(_ =>
			{
				// The boxes go in at z 30, 20, 10, in reverse, so the ordered raycast cannot pass
				// just by following creation order.
				for (int i = 3; i >= 1; i--)
				{
					new GameObject("Box" + i, typeof(BoxCollider)).transform.position = new Vector3(0, 0, i * 10);
				}
			});
			SceneObject range = Frames.Pump(manager.LoadSceneAsync(reference, loader.Injector));
			// This world is bound through the level's injector and limited to that scene; the
			// second world covers the startup scene and sees none of the boxes.
			PhysicsWorld physics = range.Injector.BindAndInject(new PhysicsWorld());
			physics.InitScene(range);
			var startup = new PhysicsWorld();
			startup.InitScene(new SceneObject(SceneManager.GetSceneAt(0)));

			// Default boxes have half-extent 0.5, so hits along +z land on the near faces at 9.5,
			// 19.5 and 29.5; a maximum distance of 20 keeps only the first two.
			Assert.Equal(new[] { 9.5f, 19.5f, 29.5f }, physics.RaycastAllInOrder(Vector3.zero, Vector3.forward).Select(h => h.point.z));
			Assert.Equal(2, physics.RaycastAllInOrder(Vector3.zero, Vector3.forward, 20f).Count());
			// A line to z 25 hits Box1 first; a line ending at z 9 stops short of its face at 9.5.
			Assert.True(physics.Linecast(Vector3.zero, new Vector3(0, 0, 25), out RaycastHit hit));
			Assert.Equal("Box1", hit.collider.name);
			Assert.False(physics.Linecast(Vector3.zero, new Vector3(0, 0, 9), out _));
			// A sphere of radius 0.6 at y 1 over Box2 reaches below the box's top face at y 0.5.
			Assert.True(physics.CheckSphere(new Vector3(0, 1, 20), 0.6f));
			Assert.False(startup.CheckSphere(new Vector3(0, 1, 20), 0.6f));
			loader.Shutdown();
		}

		[Fact]
		public void EachColliderTypeIsCulledOnlyWhollyOutsideThePlanes()
		{
			// The two planes face inward from x -5 and x 5, bounding a slab. A unit-size collider
			// at x 5.2 still reaches 4.7 inside it, while one at x 7 lies wholly outside.
			Plane[] planes = { new Plane(Vector3.right, new Vector3(-5, 0, 0)), new Plane(-Vector3.right, new Vector3(5, 0, 0)) };
			foreach (Type type in new[] { typeof(BoxCollider), typeof(MeshCollider), typeof(SphereCollider), typeof(CapsuleCollider), typeof(CharacterController) })
			{
				var visible = new[] { 0f, 5.2f, 7f }.Select(x =>
				{
					var collider = (Collider)new GameObject(type.Name, type).GetComponent(type);
					collider.transform.position = new Vector3(x, 0, -50);
					if (collider is MeshCollider mesh)
					{
						// A new mesh collider has no mesh; unit bounds give it the same extent as
						// the other unit-size colliders.
						mesh.sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one) };
					}
					return ColliderVisibility.GetVisibilityFunction(collider)(planes, collider);
				});
				Assert.Equal(new[] { true, true, false }, visible);
			}
			Assert.Null(ColliderVisibility.GetVisibilityFunction(new GameObject("Odd", typeof(OddCollider)).GetComponent<OddCollider>()));
		}

		[Fact]
		public void ScaledCapsuleRadiusReachesIntoView()
		{
			Plane[] planes = { new Plane(Vector3.right, Vector3.zero) };
			foreach (Type type in new[] { typeof(CapsuleCollider), typeof(CharacterController) })
			{
				var collider = (Collider)new GameObject(type.Name, type).GetComponent(type);
				// Scaling x by 3 widens the default 0.5 radius to 1.5 on x, so against the plane
				// keeping x ≥ 0 a centre at -1.2 reaches in while one at -2 does not.
				collider.transform.localScale = new Vector3(3, 1, 1);
				var visible = new[] { -1.2f, -2f }.Select(x =>
				{
					collider.transform.position = new Vector3(x, 0, -50);
					return ColliderVisibility.GetVisibilityFunction(collider)(planes, collider);
				});
				Assert.Equal(new[] { true, false }, visible);
			}
		}

		[Fact]
		public void CullingFollowsEndCapsScaleRotationAndNoPlanes()
		{
			Plane[] planes = { new Plane(Vector3.right, Vector3.zero) };
			Plane[] none = Array.Empty<Plane>();
			var capsule = new GameObject("Capsule", typeof(CapsuleCollider)).GetComponent<CapsuleCollider>();
			// With the capsule laid along x and height 4, the cut-off falls between centres at
			// -2.4 and -2.6, so the check counts 2.5 along the axis: half the height, 2, plus the
			// 0.5 radius.
			capsule.direction = 0;
			capsule.height = 4f;
			capsule.transform.position = new Vector3(-2.4f, 0, -50);
			Assert.True(ColliderVisibility.IsCapsuleVisibleWithinPlanes(planes, capsule));
			capsule.transform.position = new Vector3(-2.6f, 0, -50);
			Assert.False(ColliderVisibility.IsCapsuleVisibleWithinPlanes(planes, capsule));
			// An empty plane array culls nothing.
			Assert.True(ColliderVisibility.IsCapsuleVisibleWithinPlanes(none, capsule));

			var sphere = new GameObject("Sphere", typeof(SphereCollider)).GetComponent<SphereCollider>();
			// At -1.5 the 0.5 radius ends at -1.0, outside; stretching y by 4 grows the radius to
			// 2 although x is unchanged, so the largest scale axis sets the radius.
			sphere.transform.position = new Vector3(-1.5f, 0, -50);
			Assert.False(ColliderVisibility.IsSphereVisibleWithinPlanes(planes, sphere));
			Assert.True(ColliderVisibility.IsSphereVisibleWithinPlanes(none, sphere));
			sphere.transform.localScale = new Vector3(1, 4, 1);
			Assert.True(ColliderVisibility.IsSphereVisibleWithinPlanes(planes, sphere));

			var box = new GameObject("Box", typeof(BoxCollider)).GetComponent<BoxCollider>();
			// The unit box ends at -0.1 on x; turned 45°, its corner reaches about -0.6 + 0.707 ≈
			// 0.107, past the plane.
			box.transform.position = new Vector3(-0.6f, 0, -50);
			Assert.False(ColliderVisibility.IsColliderVisibleWithinPlanes(planes, box));
			box.transform.rotation = Quaternion.Euler(0, 45, 0);
			Assert.True(ColliderVisibility.IsColliderVisibleWithinPlanes(planes, box));
		}
	}
}
