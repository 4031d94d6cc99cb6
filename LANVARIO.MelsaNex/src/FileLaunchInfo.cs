/*
 * Carries a file to open plus named extra values, such as a table alias, for whatever launches it.
 */
using System.Collections.Generic;
using System.IO;

namespace LANVARIO.MelsaNex
{
	public class FileLaunchInfo
	{
		FileInfo _fileInfo;
		Dictionary<string, object> _params = new Dictionary<string, object>();

		public FileLaunchInfo(FileInfo fileInfo)
		{
			FileInfo = fileInfo;
		}

		public FileInfo FileInfo
		{
			get { return _fileInfo; }
			set { _fileInfo = value; }
		}

		/// <summary>
		/// Dictionary.Add throws ArgumentException if the key is already present.
		/// </summary>
		public void AddParam(string key, object value)
		{
			_params.Add(key, value);
		}

		public object GetParam(string key)
		{
			if (_params.ContainsKey(key))
			{
				return _params[key];
			}
			return null;
		}
	}
}
