// Stand-in for GooglePlayGames.BasicApi.SavedGame (Google Play Games saved games), kept as files in the data
// folder (Application.persistentDataPath, i.e. GAME_DATA_DIR): the data of a saved game in <data>/<filename>,
// its metadata (description, played time) in <data>/<filename>.meta.json beside it.
// Open gives the open metadata (a new, empty one for a name never committed); ReadBinaryData reads the data
// (empty when none); CommitUpdate writes data and metadata and closes the metadata; Delete removes both files.
// Callbacks run at once, inside the call. A file name outside [a-zA-Z0-9-._~]{1,100} or metadata that is not
// open answers BadInputError; a file that cannot be read or written answers InternalError.
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames.BasicApi.SavedGame
{
	/// <summary>
	/// The plug-in's status also has timeout and authentication errors, which this stub never
	/// gives.
	/// </summary>
	public enum SavedGameRequestStatus
	{
		Success,
		InternalError,
		BadInputError
	}

	public enum ConflictResolutionStrategy
	{
		UseLongestPlaytime
	}

	/// <summary>
	/// The plug-in's metadata also reports a last-modified time and a cover image URL; this stub
	/// has neither.
	/// </summary>
	public interface ISavedGameMetadata
	{
		bool IsOpen { get; }
		string Filename { get; }
		string Description { get; }
		TimeSpan TotalTimePlayed { get; }
	}

	public class SavedGameMetadataUpdate
	{
		internal string UpdatedDescription { get; private set; }
		internal TimeSpan? UpdatedPlayedTime { get; private set; }

		public class Builder
		{
			string _description;
			TimeSpan? _playedTime;

			public Builder WithUpdatedDescription(string description)
			{
				_description = description;
				return this;
			}

			public Builder WithUpdatedPlayedTime(TimeSpan playedTime)
			{
				_playedTime = playedTime;
				return this;
			}

			public SavedGameMetadataUpdate Build()
			{
				return new SavedGameMetadataUpdate { UpdatedDescription = _description, UpdatedPlayedTime = _playedTime };
			}
		}
	}

	public interface ISavedGameClient
	{
		void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void Delete(ISavedGameMetadata metadata);
	}

	class SavedGameMetadata : ISavedGameMetadata
	{
		[JsonIgnore] public bool IsOpen { get; set; }
		[JsonIgnore] public string Filename { get; set; }
		public string Description { get; set; }
		public TimeSpan TotalTimePlayed { get; set; }
	}

	class FileSavedGameClient : ISavedGameClient
	{
		static readonly Regex _validName = new Regex("^[a-zA-Z0-9\\-._~]{1,100}$");

		static string DataPath(string filename)
		{
			return Path.Combine(Application.persistentDataPath, filename);
		}

		static string MetaPath(string filename)
		{
			return DataPath(filename) + ".meta.json";
		}

		/// <summary>
		/// The data source and conflict strategy are ignored here; the plug-in uses them to choose
		/// between local and server copies that differ.
		/// </summary>
		public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			if (filename == null || !_validName.IsMatch(filename))
			{
				callback(SavedGameRequestStatus.BadInputError, null);
				return;
			}
			SavedGameMetadata metadata;
			try
			{
				metadata = File.Exists(MetaPath(filename)) ? JsonSerializer.Deserialize<SavedGameMetadata>(File.ReadAllText(MetaPath(filename))) : new SavedGameMetadata();
			}
			catch (Exception e) when (e is IOException || e is JsonException)
			{
				Log("open " + filename + ": " + e.Message);
				callback(SavedGameRequestStatus.InternalError, null);
				return;
			}
			metadata.Filename = filename;
			metadata.IsOpen = true;
			Log("open " + filename);
			callback(SavedGameRequestStatus.Success, metadata);
		}

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
		{
			if (metadata == null || !metadata.IsOpen)
			{
				completedCallback(SavedGameRequestStatus.BadInputError, null);
				return;
			}
			byte[] data;
			try
			{
				data = File.Exists(DataPath(metadata.Filename)) ? File.ReadAllBytes(DataPath(metadata.Filename)) : new byte[0];
			}
			catch (IOException e)
			{
				Log("read " + metadata.Filename + ": " + e.Message);
				completedCallback(SavedGameRequestStatus.InternalError, null);
				return;
			}
			Log("read " + metadata.Filename + ", " + data.Length + " bytes");
			completedCallback(SavedGameRequestStatus.Success, data);
		}

		/// <summary>
		/// The metadata passed in stays open here, so it can be read or committed again, while the
		/// plug-in treats it as closed after a commit; the returned copy is not open.
		/// </summary>
		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			if (metadata == null || !metadata.IsOpen || updateForMetadata == null || updatedBinaryData == null)
			{
				callback(SavedGameRequestStatus.BadInputError, null);
				return;
			}
			SavedGameMetadata committed = new SavedGameMetadata
			{
				Filename = metadata.Filename,
				Description = updateForMetadata.UpdatedDescription ?? metadata.Description,
				TotalTimePlayed = updateForMetadata.UpdatedPlayedTime ?? metadata.TotalTimePlayed
			};
			try
			{
				Directory.CreateDirectory(Application.persistentDataPath);
				File.WriteAllBytes(DataPath(committed.Filename), updatedBinaryData);
				File.WriteAllText(MetaPath(committed.Filename), JsonSerializer.Serialize(committed));
			}
			catch (IOException e)
			{
				Log("commit " + committed.Filename + ": " + e.Message);
				callback(SavedGameRequestStatus.InternalError, null);
				return;
			}
			Log("commit " + committed.Filename + ", " + updatedBinaryData.Length + " bytes, played " + committed.TotalTimePlayed);
			callback(SavedGameRequestStatus.Success, committed);
		}

		public void Delete(ISavedGameMetadata metadata)
		{
			File.Delete(DataPath(metadata.Filename));
			File.Delete(MetaPath(metadata.Filename));
			Log("delete " + metadata.Filename);
		}

		static void Log(string text)
		{
			if (PlayGamesPlatform.DebugLogEnabled)
				Debug.Log("GPGS saved game " + text);
		}
	}
}
