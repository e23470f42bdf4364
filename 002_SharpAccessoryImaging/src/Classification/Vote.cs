/*
 * Holds one classification vote: a class and a certitude, both settable. The one-argument
 * constructor sets certitude 1, and Empty builds a vote with no class and certitude 0.
 */
namespace SharpAccessory.Imaging.Classification
{
	public class Vote
	{
		private double certitude;
		private Class cls;
		//---------------------------------------------------------------------
		public virtual Class Class { get { return this.cls; } set { this.cls = value; } }
		//---------------------------------------------------------------------
		public virtual double Certitude { get { return this.certitude; } set { this.certitude = value; } }
		//---------------------------------------------------------------------
		public virtual bool IsEmpty { get { return cls == null && certitude == 0; } }
		//---------------------------------------------------------------------
		public Vote(Class cls) : this(cls, 1){}
		//---------------------------------------------------------------------
		public Vote(Class cls, double certitude)
		{
			this.certitude = certitude;
			// Nothing is checked; IsEmpty is true only when the class is null and certitude is
			// exactly 0, so a null class with certitude 0.5 is not empty.
			this.cls = cls;
		}
		//---------------------------------------------------------------------
		public static Vote Empty { get { return new Vote(null, 0); } }
		//---------------------------------------------------------------------
		public override string ToString()
		{
			string cls;
			
			// A missing class prints as <null>; class A with certitude 0.75 prints {Class=A,
			// Certitude=0.75}, the number in the current culture.
			if(this.cls != null)
				cls = this.cls.Name;
			else
				cls = "<null>";
			
			return "{Class=" + cls + ", Certitude=" + this.certitude + "}";
		}
		//---------------------------------------------------------------------
	}
}
