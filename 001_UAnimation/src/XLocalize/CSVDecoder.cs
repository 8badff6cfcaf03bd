using System.Collections.Generic;
using System.Text;

namespace XLocalize
{
	/// <summary>
	/// Reads CSV text row by row (RFC 4180: quoted cells, doubled quotes, commas and line breaks
	/// inside quotes; rows end with \n, \r\n or \r).
	/// </summary>
	public class CSVDecoder
	{
		string _content;
		int _position;
		StringBuilder _cell = new StringBuilder();

		public CSVDecoder(string content)
		{
			_content = content;
		}

		/// <summary> The part read, 0 to 1. </summary>
		public float progress
		{
			get { return (float)_position / _content.Length; }
		}

		/// <summary>
		/// Refills words with the next row's cells; false at the end of the text.
		/// </summary>
		public bool ReadLineNoAlloc(List<string> words)
		{
			words.Clear();
			if (_position >= _content.Length)
				return false;
			bool quoted = false;
			_cell.Length = 0;
			while (_position < _content.Length)
			{
				char c = _content[_position++];
				if (quoted)
				{
					if (c != '"')
						_cell.Append(c);
					else if (_position < _content.Length && _content[_position] == '"')
						_cell.Append(_content[_position++]);
					else
						quoted = false;
				}
				else if (c == '"')
					quoted = true;
				else if (c == ',')
				{
					words.Add(_cell.ToString());
					_cell.Length = 0;
				}
				else if (c == '\n' || c == '\r')
				{
					if (c == '\r' && _position < _content.Length && _content[_position] == '\n')
						_position++;
					break;
				}
				else
					_cell.Append(c);
			}
			words.Add(_cell.ToString());
			return true;
		}
	}
}
