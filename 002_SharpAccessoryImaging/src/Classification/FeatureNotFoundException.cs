/*
 * Signals a feature name that is absent from a collection, and keeps that name in Name.
 */
using System;

namespace SharpAccessory.Imaging.Classification
{
	public class FeatureNotFoundException : Exception
	{
		/// <summary>
		/// Message key the one-argument constructor looks up in Internals.Strings, with the missing
		/// name as argument.
		/// </summary>
		private const string DefaultMessage = "FeatureNotFoundException.DefaultMessage";
		//---------------------------------------------------------------------
		private string name;
		//---------------------------------------------------------------------
		public string Name { get { return name; } }
		//---------------------------------------------------------------------
		public FeatureNotFoundException(string name)
			: base(Internals.Strings[FeatureNotFoundException.DefaultMessage, name])
		{
			this.name = name;
		}
		//---------------------------------------------------------------------
		public FeatureNotFoundException(string message, string name)
			: base(message)
		{
			this.name = name;
		}
		//---------------------------------------------------------------------
	}
}
