/*
 * Stores objects as JSON files in a "data" folder under Unity's persistent data path, using
 * Newtonsoft.Json. Load returns null when the file is missing. Save creates the folder if needed
 * and overwrites the file. SaveOne first deletes the files in an existing folder that match a
 * wildcard pattern, logging their names and sizes, and then writes. A failure while creating the
 * folder or deleting files is logged and the save is skipped. Errors while reading or writing the
 * file itself propagate to the caller.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace drataVio.core {
	public abstract class FileSerializer {
		protected static readonly string storagePath = Path.Combine(UnityEngine.Application.persistentDataPath, "data");
	}

	public class FileSerializer<T> : FileSerializer where T : class {

		public T Load(string filename) {
			String filepath = Path.Combine(FileSerializer.storagePath, filename);
			if (!File.Exists(filepath)) return null;
			using (StreamReader sr = File.OpenText(filepath)) {
				using (JsonReader reader = new JsonTextReader(sr)) {
					return new JsonSerializer().Deserialize<T>(reader);
				}
			}
		}

		public void Save(string filename, T obj) {
			try {
				if (!Directory.Exists(FileSerializer.storagePath)) {
					Directory.CreateDirectory(FileSerializer.storagePath);
				}
			}
			catch (Exception e) {
				Debug.LogException(e);
				return;
			}

			using (StreamWriter sw = File.CreateText(Path.Combine(FileSerializer.storagePath, filename))) {
				new JsonSerializer().Serialize(sw, obj);
			}
		}

		public void SaveOne(string filename, string pattern, T obj) {
			try {
				if (!Directory.Exists(FileSerializer.storagePath)) {
					Directory.CreateDirectory(FileSerializer.storagePath);
				} else {
					StringBuilder sb = new StringBuilder();
					sb.Append("SaveOne(").Append(filename)
						.Append(", ").Append(pattern).Append(") - ");
					// A pattern that also matches the target filename deletes it too, and it is
					// then recreated below.
					foreach (var file in Directory.GetFiles(FileSerializer.storagePath, pattern)) {
						FileInfo f = new FileInfo(file);
						long size = f.Length;
						// The size is read before deleting; integer division makes any file under
						// 1024 bytes show as 0 kb.
						f.Delete();
						sb.Append(Path.GetFileName(file))
							.Append(" (").Append(size / 1024).Append(" kb) ");
					}

					Debug.Log(sb.ToString());
				}
			} catch (Exception e) {
				Debug.LogException(e);
				return;
			}

			using (StreamWriter sw = File.CreateText(Path.Combine(FileSerializer.storagePath, filename))) {
				new JsonSerializer().Serialize(sw, obj);
			}
		}
	}
}
