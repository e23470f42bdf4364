/*
 * Pairs a numeric id and a non-null class label with the sample's features, which are added to a
 * new FeatureCollection owned by the sample, so names within one sample are unique.
 */
using System.Collections.Generic;
using SharpAccessory.Collections;

namespace SharpAccessory.Imaging.Classification
{
	public class LearningSample
	{
		private FeatureCollection features;
		private uint id;
		private Class cls;
		//---------------------------------------------------------------------
		public uint Id { get { return id; } }
		public Class Class { get { return cls; } }
		//---------------------------------------------------------------------
		public FeatureCollection Features { get { return features; } }
		//---------------------------------------------------------------------
		public LearningSample(uint id, Class cls, Feature[] features)
		{
			Accessory.EnsureNotNull("cls", cls);
			Accessory.EnsureNotNull("features", features);
			this.cls = cls;
			this.id = id;
			this.features = new FeatureCollection();
			// Throws DuplicateKeyException when two given features share a name; an empty array
			// yields a sample with no features.
			this.features.AddRange(features);
		}
		//---------------------------------------------------------------------
	}
}
