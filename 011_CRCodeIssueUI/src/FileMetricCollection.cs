/*
 * A typed list of FileMetric built on CollectionBase, which the file hint uses as its ordered row
 * list.
 */
using System.Collections;

namespace CR_CodeIssueUI {
	public class FileMetricCollection : CollectionBase {
		public int Add(FileMetric fileMetric) {
			return List.Add(fileMetric);
		}
		/// <summary>
		/// Matches by reference, since FileMetric defines no equality of its own; returns -1 when
		/// the metric is absent.
		/// </summary>
		public int IndexOf(FileMetric fileMetric) {
			for (int count = 0; count < List.Count; count++) {
				if (this[count] == fileMetric) {
					return count;
				}
			}

			return -1;
		}
		public void Insert(int index, FileMetric fileMetric) {
			List.Insert(index, fileMetric);
		}
		public void Remove(FileMetric fileMetric) {
			List.Remove(fileMetric);
		}
		/// <summary>
		/// Also matches by reference, so it returns the argument itself or null, which makes
		/// Contains a reference membership test.
		/// </summary>
		public FileMetric Find(FileMetric fileMetric) {
			foreach (FileMetric metric in this) {
				if (metric == fileMetric) {
					return metric;
				}
			}

			return null;
		}
		public bool Contains(FileMetric fileMetric) {
			return (Find(fileMetric) != null);
		}
		public FileMetric this[int index] {
			get {
				return (FileMetric)List[index];
			}
			set {
				List[index] = value;
			}
		}
	}
}
