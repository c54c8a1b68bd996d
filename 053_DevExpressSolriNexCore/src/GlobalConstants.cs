using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Constants that the core and plug-ins share (SolriNex.Constants): the guillemets that open
	/// and close a text command in an expansion, as in «Field(name)».
	/// </summary>
	public sealed class GlobalConstants : Service
	{
		internal GlobalConstants() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Constants"; }
		}

		public char TextCommandBegin
		{
			get { return '\u00AB'; }
		}
		public char TextCommandEnd
		{
			get { return '\u00BB'; }
		}
	}
}
