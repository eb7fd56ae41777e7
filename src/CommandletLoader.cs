/*
 * Sets up the dependency-injection scope that commandlets run in, and instantiates commandlet
 * prefabs from Resources, each under its own child injector. Initialize comes first: it resets the
 * time scale, subscribes to the injector's GameObject-creation event, wraps a Zenject
 * sub-container of the project context in an Injector bound to itself and to this loader, then
 * runs the core setup.
 */
using UnityEngine;
using Zenject;

using LoG.Core.Injection;

namespace LoG
{
	public partial class CommandletLoader
	{
		public WeakEvent<bool> EventCommandletCompleted;

		public CommandLine CommandLine { get; private set; }

		public Injector Injector { get; private set; }

		private LogManager _logManager;
		private Log _log;
		private ConfigVarManager _configVarManager;
		private LaunchInfo _launchInfo;
		private BuildInfo _buildInfo;
		private Commandlet _loadedCommandlet;
		private string _commandletToLoad;

		private const string _commandletPathPrefix = "Commandlets/";

		public void Initialize(string additionalCommandline = null, string editorAdditionalCommandLine = null)
		{
			InitializeUnitySettings();

			LoG.Injector.EventCreateGameObject += CheckInjectorGameObject;

			DiContainer subContainer = ProjectContext.Instance.Container.CreateSubContainer();
			Injector = new Injector(subContainer);
			// Lets Zenject-driven injection in this scope resolve the wrapper Injector, not just
			// the raw container.
			subContainer.Bind<Injector>().FromInstance(Injector).AsSingle();
			Injector.Bind<CommandletLoader>(this);
			
			InitializeCore(additionalCommandline, editorAdditionalCommandLine);
		}

		private void InitializeUnitySettings()
		{
			Time.timeScale = 1.0f;
		}

		private void OnShutdownCompleted(bool isQuitting)
		{
			EventCommandletCompleted.Raise(isQuitting);
		}

		public Commandlet LoadCommandlet(string resourcePath)
		{
			// For example, "Foo" loads the resource "Commandlets/Foo".
			string path = _commandletPathPrefix + resourcePath;

			Injector commandletInjector = Injector.CreateChildInjector(resourcePath);
			var commandlet = commandletInjector.Container.InstantiatePrefabResourceForComponent<Commandlet>(path);
			commandletInjector.Bind(commandlet);
			// Bound both as Commandlet and as its concrete type, so dependents can ask for either.
			commandletInjector.Bind(commandlet, commandlet.GetType());
			return commandlet;
		}

		public void Update()
		{
		}

		private void CheckInjectorGameObject(Injector injector, GameObject gameObject)
		{
			// Only root objects are moved into a scene, and only when some SceneObject resolves;
			// child objects follow their parent.
			if (gameObject.transform.parent == null)
			{
				SceneObject sceneObject = injector.Container.TryResolve<SceneObject>(InjectSources.Any);
				sceneObject?.MoveGameObjectToScene(gameObject);
			}
		}

		private void InitializeSentry()
		{
		}
	}
}
