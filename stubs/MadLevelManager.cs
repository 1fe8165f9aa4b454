// Replacement for the Mad Level Manager library: levels, groups and their order come from the
// level configuration that ships in Resources/, and each level's scene loads through SceneManager.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MadLevelManager
{
	public static class MadLevel
	{
		public enum Type { Other, Level }

		public static string arguments, currentLevelName, currentGroupName;
		static MadLevelConfiguration configuration;
		static int extensionStep;

		/// <summary>Read from Resources/MadLevelConfiguration.json on first use, unless one is set.</summary>
		public static MadLevelConfiguration activeConfiguration
		{
			get => configuration ??= JsonSerializer.Deserialize<MadLevelConfiguration>(
				File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Resources", "MadLevelConfiguration.json")),
				new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } });
			set => configuration = value;
		}

		static MadLevelConfiguration.Level current => activeConfiguration.FindLevelByName(currentLevelName);

		public static bool hasExtension => current.extensionScenes != null && current.extensionScenes.Length > 0;

		public static bool CanContinue() => extensionStep < current.extensionScenes.Length;

		/// <summary>Loads the next scene of the current level's extension.</summary>
		public static void Continue() => SceneManager.LoadScene(current.extensionScenes[extensionStep++]);

		public static void LoadLevelByName(string levelName)
		{
			MadLevelConfiguration.Level level = activeConfiguration.FindLevelByName(levelName);
			if (level == null)
			{
				Debug.LogError("No level named " + levelName);
				return;
			}
			currentLevelName = level.name;
			currentGroupName = activeConfiguration.groups.Find(g => g.id == level.groupId)?.name;
			arguments = level.arguments;
			extensionStep = 0;
			SceneManager.LoadScene(level.sceneName);
		}

		static IEnumerable<MadLevelConfiguration.Level> NextInGroup(Type type) =>
			from level in activeConfiguration.levels
			where level.groupId == current.groupId && level.type == type && level.order > current.order
			orderby level.order
			select level;

		public static bool HasNextInGroup(Type type) => NextInGroup(type).Any();

		public static void LoadNextInGroup(Type type) => LoadLevelByName(NextInGroup(type).First().name);
	}

	public class MadLevelConfiguration
	{
		public List<Group> groups = new List<Group>();
		public List<Level> levels = new List<Level>();

		public Level FindLevelByName(string name) => levels.Find(l => l.name == name);
		public Group FindGroupByName(string name) => groups.Find(g => g.name == name);

		public class Level
		{
			public string name, sceneName, arguments;
			public MadLevel.Type type;
			public int groupId, order;
			public string[] extensionScenes;
		}

		public class Group
		{
			public int id;
			public string name;
		}
	}

	/// <summary>Progress, kept in PlayerPrefs.</summary>
	public static class MadLevelProfile
	{
		public static void SetCompleted(string levelName, bool completed) =>
			PlayerPrefs.SetInt("completed " + levelName, completed ? 1 : 0);

		public static bool IsCompleted(string levelName) => PlayerPrefs.GetInt("completed " + levelName) == 1;
	}
}
