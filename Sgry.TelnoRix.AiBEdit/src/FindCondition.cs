namespace Sgry.TelnoRix.AiBEdit
{
	/// <summary>
	/// What to find: the pattern, matched as it is written.
	/// </summary>
	internal class FindCondition
	{
		string _Pattern = "";

		public FindCondition()
		{}

		/// <summary>
		/// Makes a copy of another condition.
		/// </summary>
		public FindCondition( FindCondition other )
		{
			_Pattern = other.Pattern;
		}

		/// <summary>
		/// Gets or sets the text to find; empty when nothing was searched yet.
		/// </summary>
		public string Pattern
		{
			get{ return _Pattern; }
			set{ _Pattern = value; }
		}
	}
}
