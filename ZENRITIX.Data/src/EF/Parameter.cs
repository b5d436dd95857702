/*
 * Entity describing a named parameter with module, group, default value and type, all held as
 * text.
 */
using System;

namespace ZENRITIX.Data.EF
{
	[Serializable]
	public class Parameter
	{
		 public int Id { get; set; }
		 public string Name { get; set; }
		 public string ModuleName { get; set; }
		 public string GroupName { get; set; }
		 public string DefaultValue { get; set; }
		 public string ParameterType { get; set; }
	}
}
