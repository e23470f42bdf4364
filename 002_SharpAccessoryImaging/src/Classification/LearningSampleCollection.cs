/*
 * Summarises a list of training samples: the distinct classes and the distinct feature names they
 * use, each in first-seen order, so samples with features A, B and B, C give A, B, C.
 */
using System;
using System.Collections.Generic;
using SharpAccessory.Collections;

namespace SharpAccessory.Imaging.Classification
{
	public sealed class LearningSampleCollection : Collection<LearningSample>
	{
		public Class[] FindContainedClasses()
		{
			LearningSample s;
			List<Class> classes = new List<Class>();

			for (int i = 0; i < Count; i++)
			{
				s = this[i];
				// List.Contains relies on Equals, which Class does not override, so two Class
				// objects with the same name both appear.
				if (!classes.Contains(s.Class)) classes.Add(s.Class);
			}
			return classes.ToArray();
		}
		//---------------------------------------------------------------------
		public string[] FindContainedFeatures()
		{
			LearningSample s;
			List<string> names = new List<string>();

			for (int i = 0; i < Count; i++)
			{
				s = this[i];
				for (int j = 0; j < s.Features.Count; j++)
				{
					string name = s.Features[j].Name;
					if (!names.Contains(name)) names.Add(name);
				}
			}

			return names.ToArray();
		}
		//---------------------------------------------------------------------
	}
}
