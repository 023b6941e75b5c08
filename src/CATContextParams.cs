/*
 * Turns an untyped context array into read-only strings taken from positions 1, 3, 4 and 5;
 * ItemName keeps only the file name when its text contains "toolsdata" in any letter case.
 */
using System;

namespace QuavaNex.VisualStudio.CATNewBase
{
	public class CatContextParams
	{
		readonly string _projectName="";
		readonly string _localDirectory="";
		readonly string _itemName="";
		readonly string _installationDirectory="";

		public string ProjectName
		{
			get { return _projectName; }
		}

		public string LocalDirectory
		{
			get { return _localDirectory; }
		}

		public string ItemName
		{
			get { return _itemName.ToLower().Contains("toolsdata")?System.IO.Path.GetFileName(_itemName):_itemName; }
		}

		public string InstallationDirectory
		{
			get { return _installationDirectory; }
		}

		public CatContextParams(params object[] contextParams)
		{
			if (contextParams == null) throw new ArgumentNullException("contextParams");
			// A non-string element becomes null, and an array with fewer than six elements throws
			// IndexOutOfRangeException.
			_projectName = contextParams[1] as string;
			_localDirectory = contextParams[3] as string;
			_itemName = contextParams[4] as string;
			_installationDirectory = contextParams[5] as string;
		}
	}
}
