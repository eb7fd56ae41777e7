/*
 * Binds queries and stepping to one scene's PhysicsScene, so they act on that scene instead of the
 * default physics world. InitScene must run before any other member, because every query and
 * Simulate read the scene fields it sets. Most methods pass their arguments straight to the
 * matching PhysicsScene call, using Physics defaults for anything omitted. The rest derive
 * arguments, as Linecast and the Ray overloads do, loop over repeated raycasts, or hand out static
 * buffers. Those buffers are shared by every instance, so each call that uses one overwrites the
 * previous contents.
 */
using System.Collections.Generic;
using LoG.Core.Injection;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = System.Diagnostics.Debug;

namespace LoG
{

[Bolt]
public class PhysicsWorld
{
    [InjectField] Log _log;
    
    /// <summary>
    /// Both fields hold default values until InitScene assigns them from the scene object.
    /// </summary>
    Scene _scene;
    PhysicsScene _physicsScene;

    /// <summary>
    /// Passes through to the Ray overload with infinite distance, the default raycast layers and
    /// the global trigger setting.
    /// </summary>
    [Bolt]
    public bool BoltRaycast(Ray ray, out RaycastHit hitInfo) => 
        Raycast(ray, out hitInfo);
    
    /// <summary>
    /// Passes through to the origin and direction overload with the same defaults as the Ray
    /// version above.
    /// </summary>
    [Bolt]
    public bool BoltRaycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) => 
        Raycast(origin, direction, out hitInfo);
    
    
    public Scene Scene                       => _scene;
    public PhysicsScene PhysicsScene         => _physicsScene;
    public bool IsValid                      => _physicsScene.IsValid();
    public bool IsEmpty                      => _physicsScene.IsEmpty();

    /// <summary>
    /// The static buffers are shared across every PhysicsWorld and every thread that calls into
    /// them.
    /// </summary>
    const int ColliderBufferSize = 1024;
    /// <summary>
    /// Filled by the out overloads of OverlapSphere and OverlapCapsule; only the first count
    /// entries belong to the latest call, and slots past that keep colliders from earlier calls.
    /// </summary>
    static readonly Collider[] _colliderBuffer = new Collider[ColliderBufferSize];
    /// <summary>
    /// One slot is enough because CheckCapsule and CheckSphere only test whether the returned count
    /// is above zero.
    /// </summary>
    static readonly Collider[] _checkResults = new Collider[1];

    /// <summary>
    /// Assigning again repoints this instance at another scene; any buffers or hits taken earlier
    /// still refer to colliders from the old one.
    /// </summary>
    public void InitScene(SceneObject sceneObject)
    {
        _scene = sceneObject.Scene;
        _physicsScene = _scene.GetPhysicsScene();
    }

    public void Simulate(float step)
    {
        // Advances only this instance's physics scene by step seconds.
        _physicsScene.Simulate(step);
    }

    public bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity,
        int layerMask = Physics.DefaultRaycastLayers,
        QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
        _physicsScene.Raycast(origin, direction, maxDistance, layerMask, queryTriggerInteraction);

    public bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo,
        float maxDistance = float.PositiveInfinity, int layerMask = Physics.DefaultRaycastLayers,
        QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
        _physicsScene.Raycast(origin, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

    /// <summary>
    /// Non-allocating: hits are written into the caller's array and the count is returned, so an
    /// array that is too short drops the extra hits.
    /// </summary>
    public int Raycast(Vector3 origin, Vector3 direction, RaycastHit[] raycastHits,
        float maxDistance = float.PositiveInfinity, int layerMask = Physics.DefaultRaycastLayers,
        QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
        _physicsScene.Raycast(origin, direction, raycastHits, maxDistance, layerMask, queryTriggerInteraction);

    public bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo,
        float maxDistance = float.PositiveInfinity,
        int layerMask = Physics.DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
        _physicsScene.CapsuleCast(point1, point2, radius, direction, out hitInfo, maxDistance, layerMask,
            queryTriggerInteraction);

    public int CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, RaycastHit[] results,
        float maxDistance = float.PositiveInfinity, int layerMask = Physics.DefaultRaycastLayers,
        QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
        _physicsScene.CapsuleCast(point1, point2, radius, direction, results, maxDistance, layerMask,
            queryTriggerInteraction);

    public int OverlapCapsule(Vector3 point0, Vector3 point1, float radius, Collider[] results, int layerMask = Physics.AllLayers,
        QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
        _physicsScene.OverlapCapsule(point0, point1, radius, results, layerMask, queryTriggerInteraction);

    public bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo,
        float maxDistance = float.PositiveInfinity, int layerMask = Physics.DefaultRaycastLayers,
        QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
        _physicsScene.SphereCast(origin, radius, direction, out hitInfo, maxDistance, layerMask,
            queryTriggerInteraction);

    public int SphereCast(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results,
        float maxDistance = float.PositiveInfinity, int layerMask = Physics.DefaultRaycastLayers,
        QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
        _physicsScene.SphereCast(origin, radius, direction, results, maxDistance, layerMask, queryTriggerInteraction);

    public int OverlapSphere(Vector3 position, float radius, Collider[] results, int layerMask = Physics.AllLayers,
        QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
        _physicsScene.OverlapSphere(position, radius, results, layerMask, queryTriggerInteraction);

    public bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction,
        out RaycastHit hitInfo, Quaternion orientation, float maxDistance = float.PositiveInfinity,
        int layerMask = Physics.DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
        _physicsScene.BoxCast(center, halfExtents, direction, out hitInfo, orientation, maxDistance,
            layerMask, queryTriggerInteraction);

    /// <summary>
    /// Fixes an axis-aligned box, unlimited distance, the default raycast layers and the global
    /// trigger setting.
    /// </summary>
    public bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo) =>
        _physicsScene.BoxCast(center, halfExtents, direction, out hitInfo, Quaternion.identity,
            float.PositiveInfinity, Physics.DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);

    public int OverlapBox(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation,
        int layerMask = Physics.DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
        _physicsScene.OverlapBox(center, halfExtents, results, orientation, layerMask, queryTriggerInteraction);

    /// <summary>
    /// Identity orientation, so the box is axis-aligned in world space.
    /// </summary>
    public int OverlapBox(Vector3 center, Vector3 halfExtents, Collider[] results,
        int layerMask = Physics.DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
        _physicsScene.OverlapBox(center, halfExtents, results, Quaternion.identity, layerMask,
            queryTriggerInteraction);

    public int BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, RaycastHit[] results,
        Quaternion orientation, float maxDistance = float.PositiveInfinity,
        int layerMask = Physics.DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
        _physicsScene.BoxCast(center, halfExtents, direction, results, orientation, maxDistance, layerMask,
            queryTriggerInteraction);

    public int BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, RaycastHit[] results,
        float maxDistance = float.PositiveInfinity, int layerMask = Physics.DefaultRaycastLayers,
        QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
        _physicsScene.BoxCast(center, halfExtents, direction, results, Quaternion.identity, maxDistance, layerMask,
            queryTriggerInteraction);


    public bool Raycast(Ray ray, out RaycastHit hitInfo,
        float maxDistance = float.PositiveInfinity, int layerMask = Physics.DefaultRaycastLayers,
        QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        => _physicsScene.Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

    public bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo,
        int layerMask = Physics.DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
    {
        // The segment's length becomes the maximum distance, so only hits between start and end
        // count: start (0, 0, 0) and end (0, 0, 5) cast along (0, 0, 5) for up to 5 units.
        Vector3 direction = end - start;
        float distance = direction.magnitude;
        return _physicsScene.Raycast(start, direction, out hitInfo, distance, layerMask, queryTriggerInteraction);
    }

    public bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo,
        float maxDistance,
        int layerMask = Physics.DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
        _physicsScene.SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask,
            queryTriggerInteraction);

    /// <summary>
    /// Only whether anything was hit is returned; the hit details are discarded.
    /// </summary>
    public bool SphereCast(Ray ray, float radius, float maxDistance, int layerMask = Physics.DefaultRaycastLayers,
        QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
    {
        return _physicsScene.SphereCast(ray.origin, radius, ray.direction, out _, maxDistance, layerMask,
            queryTriggerInteraction);
    }

    /// <summary>
    /// This overload normalizes the direction itself and always uses the global trigger setting.
    /// </summary>
    public int SphereCast(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results,
        float maxDistance = float.PositiveInfinity, int layerMask = Physics.DefaultRaycastLayers) =>
        _physicsScene.SphereCast(origin, radius, direction.normalized, results, maxDistance, layerMask,
            QueryTriggerInteraction.UseGlobal);

    public bool CheckCapsule(Vector3 point1, Vector3 point2, float radius, int layerMask = Physics.DefaultRaycastLayers,
        QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
        _physicsScene.OverlapCapsule(point1, point2, radius, _checkResults, layerMask, queryTriggerInteraction) > 0;

    public bool CheckSphere(Vector3 position, float radius, int layerMask = Physics.DefaultRaycastLayers,
        QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
        _physicsScene.OverlapSphere(position, radius, _checkResults, layerMask, queryTriggerInteraction) > 0;

    /// <summary>
    /// An iterator, so no raycast runs until enumeration starts, and each item pulled costs one
    /// raycast from the previous hit onward, which yields hits nearest first.
    /// </summary>
    public IEnumerable<RaycastHit> RaycastAllInOrder(Vector3 position, Vector3 direction,
        float maxDistance = float.PositiveInfinity,
        int layerMask = Physics.DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
    {
        // Normalizing makes direction * distance move exactly distance units along the ray.
        direction.Normalize();
        while (_physicsScene.Raycast(position, direction, out var hitInfo, maxDistance, layerMask,
            queryTriggerInteraction))
        {
            yield return hitInfo;
            // A hit at distance zero would leave the position and range unchanged, so the ray
            // restarts at least a small step past the hit surface.
            float distance = Mathf.Max(hitInfo.distance, 1e-4f);
            // With maxDistance 10 and a first hit at 3, the origin moves 3 units on and 7 remain;
            // a later hit 2 units further sits at 5 along the original ray, and an infinite range
            // stays infinite.
            maxDistance -= distance;
            position += direction * distance;
        }
    }

    public int OverlapSphere(Vector3 position, float radius, out Collider[] results, int maxColliders,
        int layerMask = Physics.AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
    {
        // results always points to the shared 1024-slot buffer, so read only the first count
        // entries and copy them before the next call fills it.
        results = _colliderBuffer;
        return _physicsScene.OverlapSphere(position, radius, results, layerMask, queryTriggerInteraction);
    }

    public int OverlapCapsule(Vector3 position, Vector3 endPosition, float radius, out Collider[] results,
        int maxColliders, int layerMask = Physics.AllLayers,
        QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
    {
        // Same shared buffer as OverlapSphere above, so the two calls overwrite each other's
        // results.
        results = _colliderBuffer;
        return _physicsScene.OverlapCapsule(position, endPosition, radius, results, layerMask, queryTriggerInteraction);
    }

    /// <summary>
    /// Despite its name, this runs every raycast at once on the calling thread against this scene,
    /// not through the job system. The dependency is completed first, so a job that fills the
    /// commands or reads the results is done before they are used, and the handle returned is
    /// already complete.
    /// </summary>
    public JobHandle ScheduleRaycastBatch(NativeArray<RaycastCommand> commands, NativeArray<RaycastHit> results,
        int minCommandsPerJob, JobHandle dependsOn = default)
    {
        dependsOn.Complete();
        // Command i writes results[i], so results must be at least as long as commands.
        for (int i = 0, cnt = commands.Length; i < cnt; i++)
        {
            var cmd = commands[i];
            // Trigger colliders are always included here, and a miss stores a default RaycastHit
            // whose collider is null.
            _physicsScene.Raycast(cmd.from, cmd.direction, out var result, cmd.distance, cmd.layerMask,
                QueryTriggerInteraction.Collide);
            results[i] = result;
        }
        
        // Completing this default handle, or depending on it, waits for nothing because every
        // raycast has already run.
        return new JobHandle();
    }
}
}
