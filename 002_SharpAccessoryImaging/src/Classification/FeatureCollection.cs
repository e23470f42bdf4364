/*
 * Keeps an ordered list of features whose names are unique, with a name-to-feature dictionary
 * mirroring the base list. Each mutating override updates both stores, so lookup by position and
 * by name agree. The string indexer, GetFeatureByName and Remove(string) throw
 * FeatureNotFoundException for an unknown name, while Contains and IndexOf report false or -1.
 */
using System.Collections.Generic;
using SharpAccessory.Collections;

namespace SharpAccessory.Imaging.Classification
{
	public sealed class FeatureCollection : Collection<Feature>
	{
		/// <summary>
		/// Key handed to Internals.Strings, together with the clashing name, to build the
		/// duplicate-name message.
		/// </summary>
		private const string DuplicateName = "FeatureCollection.DuplicateName";
		//---------------------------------------------------------------------
		private Dictionary<string, Feature> dictionary;
		//---------------------------------------------------------------------
		public Feature this[string name] { get { return GetFeatureByName(name); } }
		//---------------------------------------------------------------------
		public FeatureCollection()
		{
			dictionary = new Dictionary<string, Feature>();
		}
		//---------------------------------------------------------------------
		public override void Add(Feature feature)
		{
			Accessory.EnsureNotNull("feature", feature);
			// Checked before either store changes, so a rejected feature leaves the dictionary and
			// the list untouched.
			EnsureNoDuplicateName(feature.Name);
			dictionary.Add(feature.Name, feature);
			base.Add(feature);
		}
		//---------------------------------------------------------------------
		public override void AddRange(Feature[] features)
		{
			Accessory.EnsureNotNull("features", features);
			// Features go in one at a time through Add, so a duplicate partway through leaves the
			// earlier ones in the collection.
			for (int i = 0; i < features.Length; i++) Add(features[i]);
		}
		//---------------------------------------------------------------------
		public override void Clear()
		{
			dictionary.Clear();
			base.Clear();
		}
		//---------------------------------------------------------------------
		public bool Contains(string name)
		{
			return dictionary.ContainsKey(name);
		}
		//---------------------------------------------------------------------
		public Feature GetFeatureByName(string name)
		{
			if (!dictionary.ContainsKey(name)) throw new FeatureNotFoundException(name);
			else return dictionary[name];
		}
		//---------------------------------------------------------------------
		public int IndexOf(string name)
		{
			if (!dictionary.ContainsKey(name)) return -1;
			else return IndexOf(dictionary[name]);
		}
		//---------------------------------------------------------------------
		public override void Insert(int index, Feature feature)
		{
			Accessory.EnsureNotNull("feature", feature);
			EnsureNoDuplicateName(feature.Name);
			// The dictionary changes only after base.Insert returns, so an insert the base rejects
			// leaves no stray name entry.
			base.Insert(index, feature);
			dictionary.Add(feature.Name, feature);
		}
		//---------------------------------------------------------------------
		public void Remove(string name)
		{
			if (!dictionary.ContainsKey(name)) throw new FeatureNotFoundException(name);
			else
			{
				base.Remove(dictionary[name]);
				dictionary.Remove(name);
			}
		}
		//---------------------------------------------------------------------
		public override void Remove(Feature feature)
		{
			Accessory.EnsureNotNull("feature", feature);
			dictionary.Remove(feature.Name);
			base.Remove(feature);
		}
		//---------------------------------------------------------------------
		public override void RemoveAt(int index)
		{
			// The name is read before base.RemoveAt, because afterwards the item at index is no
			// longer this feature.
			dictionary.Remove(this[index].Name);
			base.RemoveAt(index);
		}
		//---------------------------------------------------------------------
		private void EnsureNoDuplicateName(string name)
		{
			// Dictionary.ContainsKey throws ArgumentNullException for a null key, so a feature
			// with a null name is rejected here as well.
			if (!dictionary.ContainsKey(name)) return;
			throw new SharpAccessory.Collections.DuplicateKeyException(
				Internals.Strings[DuplicateName, name], name);
		}
		//---------------------------------------------------------------------
	}
}
