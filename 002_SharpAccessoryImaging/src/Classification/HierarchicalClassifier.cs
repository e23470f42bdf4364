using System;
using System.Collections.Generic;
using SharpAccessory.Imaging.Segmentation;
using SharpAccessory.Collections;
using SharpAccessory.Threading;

namespace SharpAccessory.Imaging.Classification
{
    /// <summary>
    /// Represents an image object classifier which uses hierarchical decision trees.
    /// </summary>
    public sealed class HierarchicalClassifier
    {
        #region Fields

        private RuleCollection rules;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HierarchicalClassifier"/> class described by the specified rules.
        /// </summary>
        /// <param name="rules">The rules.</param>
        /// <exception cref="ArgumentNullException"><paramref name="rules"/> is null.</exception>
        public HierarchicalClassifier(Rule[] rules)
        {
            // The rules keep the given order, which is the order in which Execute tries them.
            Accessory.EnsureNotNull("rules", rules);
            this.rules = new RuleCollection(rules);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the classification rules.
        /// </summary>
        /// <value>The classification rules.</value>
        public RuleCollection Rules
        {
            get { return rules; }
        }
        
        #endregion Properties

        #region Methods

        /// <summary>
        /// Constructs a <see cref="HierarchicalClassifier"/> from one or more training samples.
        /// </summary>
        /// <param name="samples">The reference samples.</param>
        /// <returns>A <see cref="HierarchicalClassifier"/> constructed from <paramref name="samples"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="samples"/> is null.</exception>
        public static HierarchicalClassifier Construct(LearningSample[] samples)
        {
            Accessory.EnsureNotNull("samples", samples);
            // n is only an upper bound, because construction also stops when no rule fits or all
            // samples are covered. With 3 classes and 4 features, up to 12 rules are built, and
            // never fewer than 1 is allowed.
            string[] features = FindContainedFeatures(samples);

            //desired classifier complexity is based on number of classes and features
            int desiredComplexity = System.Math.Max(FindContainedClasses(samples).Length * features.Length, 1);

            return Construct(samples, desiredComplexity);
        }

        /// <summary>
        /// Constructs a <see cref="HierarchicalClassifier"/> from one or more training samples and uses a hint on how complex the classifier shall be designed.
        /// </summary>
        /// <param name="samples">The reference samples.</param>
        /// <param name="n">The desired complexity hint (high value for many rules and good classification results).</param>
        /// <returns>A <see cref="HierarchicalClassifier"/> constructed from the parameters.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="samples"/> is null.</exception>
        public static HierarchicalClassifier Construct(LearningSample[] samples, int n)
        {
            Accessory.EnsureNotNull("samples", samples);
            // n must be at least 1.
            Accessory.CheckArgument("n", n, 1, int.MaxValue);

            // These are per-class counts over the full sample set. Certitudes divide by them, not
            // by what remains in later rounds.
            Dictionary<Class, double> sampleCounts = new Dictionary<Class, double>();
            for (int i = 0; i < samples.Length; i++)
            {
                LearningSample sam = samples[i];
                if (!sampleCounts.ContainsKey(sam.Class))
                    sampleCounts.Add(sam.Class, 1);
                else
                    sampleCounts[sam.Class]++;
            }

            // Working copy of the samples. Samples covered by each accepted rule are removed, so
            // later rules see only what earlier ones left.
            List<LearningSample> localSamples = new List<LearningSample>(samples);
            string[] features = FindContainedFeatures(samples);
            List<Rule> rules = new List<Rule>();

            // Each round adds at most one rule: the one that covers the most remaining samples
            // without covering any sample of another class.
            for (int i = 0; i < n; i++)
            {
                Rule globalBestRule = null;
                // Because the best count starts at 0, a rule is taken only if it covers at least
                // one sample and makes no mistake.
                int globalBestError = 0;
                // loop for each feature
                for (int k = 0; k < features.Length; k++)
                {
                    string feature = features[k];

                    // find minimum + maximum
                    LearningSample minOverall = FindMinimum(localSamples, feature, null);
                    LearningSample maxOverall = FindMaximum(localSamples, feature, null);
                    
                    // These are null only when no non-null samples remain.
                    if (minOverall != null && maxOverall != null)
                    {
                        // min is the lowest-valued sample of any class other than the overall
                        // minimum's class; max is the same for the top end.
                        LearningSample min = FindMinimum(localSamples, feature, minOverall.Class);
                        LearningSample max = FindMaximum(localSamples, feature, maxOverall.Class);
                        // A null means all remaining samples share one class. A catch-all
                        // LowerThan int.MaxValue rule then ends the feature loop. Its certitude is
                        // the remaining count over the class's original count: 5 left of 20 gives
                        // 0.25.
                        if (min == null || max == null)
                        {
                            // there was only one single class remaining!
                            double certitude = localSamples.Count / sampleCounts[minOverall.Class];
                            globalBestRule = new Rule(minOverall.Class, Operator.LowerThan, feature, int.MaxValue, certitude);
                            break;
                        }

                        double localMax, localMin;
                        // tMax is where another class begins from below. tMin is where another
                        // class ends from above.
                        double tMax = min.Features[feature].Value;
                        double tMin = max.Features[feature].Value;
                        double minValueOfMaxSamples = minOverall.Features[feature].Value;
                        double maxValueOfMinSamples = maxOverall.Features[feature].Value;
                        // Only the minimum's class lies below tMax, so the threshold goes midway
                        // between its largest such value and tMax. Class values 1, 2 and 3 with
                        // another class starting at 5 give localMax = 4. If the minimum equals
                        // tMax, the threshold stays at tMax, and Test scores the rule 0 because it
                        // covers the other class.
                        if (minValueOfMaxSamples < tMax)
                        {
                            minValueOfMaxSamples = FindMaximum(localSamples, feature, tMax);
                            localMax = minValueOfMaxSamples + (tMax - minValueOfMaxSamples) / 2;
                        }
                        else
                            localMax = tMax;

                        // This mirrors the step above for the top end. Class values 10 and 12
                        // above another class ending at 8 give localMin = 9.
                        if (maxValueOfMinSamples > tMin)
                        {
                            maxValueOfMinSamples = FindMinimum(localSamples, feature, tMin);
                            localMin = tMin + (maxValueOfMinSamples - tMin) / 2;
                        }
                        else
                            localMin = tMin;


                        // The rules are first built without certitude so that Test can count their
                        // coverage. They are rebuilt below once the counts are known.
                        Rule ruleA = new Rule(maxOverall.Class, Operator.GreaterThan, feature, localMin, double.NaN);
                        Rule ruleB = new Rule(minOverall.Class, Operator.LowerThan, feature, localMax, double.NaN);
                        
                        // wie sicher sie jeweils sind
                        int localErrorA = Test(localSamples, ruleB);
                        int localErrorB = Test(localSamples, ruleA);
                        // Certitude is the share of the class's original samples that the rule
                        // covers: 6 of 8 gives 0.75.
                        double certitudeA = localErrorA / sampleCounts[minOverall.Class];
                        double certitudeB = localErrorB / sampleCounts[maxOverall.Class];
                        ruleA = new Rule(maxOverall.Class, Operator.GreaterThan, feature, localMin, certitudeB);
                        ruleB = new Rule(minOverall.Class, Operator.LowerThan, feature, localMax, certitudeA);
                        
                        // The comparison is strict, so ties keep the earlier candidate. ruleB
                        // beats ruleA, and earlier features beat later ones.
                        if (localErrorA > globalBestError)
                        {
                            globalBestError = localErrorA;
                            globalBestRule = ruleB;
                        }
                        if (localErrorB > globalBestError)
                        {
                            globalBestError = localErrorB;
                            globalBestRule = ruleA;
                        }
                    }
                }

                // The samples did not change, so later rounds could find no rule either. Any
                // samples still left are covered by no rule.
                if (globalBestRule == null)
                {
                    break;
                }

                rules.Add(globalBestRule);

                double curr;
                int j = 0;
                // Removes the samples the new rule covers, using the same inclusive tests as
                // Execute. The next round therefore learns only from what this rule passes on.
                while (j < localSamples.Count)
                {
                    LearningSample sam = localSamples[j];
                    if (sam != null)
                    {
                        curr = sam.Features[globalBestRule.Feature].Value;
                        if (globalBestRule.Operator == Operator.GreaterThan && curr >= globalBestRule.Threshold)
                            localSamples.RemoveAt(j);
                        else if (globalBestRule.Operator == Operator.LowerThan && curr <= globalBestRule.Threshold)
                            localSamples.RemoveAt(j);
                        else
                            j++;
                    }
                }

                if (localSamples.Count == 0)
                    break;
            }

            return new HierarchicalClassifier(rules.ToArray());
        }

        /// <summary>
        /// Executes the method on the specified <see cref="ObjectLayer"/>.
        /// </summary>
        public void Execute(ObjectLayer layer)
        {
            Accessory.EnsureNotNull("layer", layer);
            // Each object is classified on its own and only its Class is written. Objects that
            // match no rule get the class of Vote.Empty.
            Parallel.For(0, layer.Objects.Count, delegate(int i)
            {
                ImageObject obj = layer.Objects[i];
                obj.Class = Execute(obj.Features).Class;
            });
        }

        /// <summary>
        /// Computes a class* for the specified sample values and returns it.
        /// *null for no class
        /// </summary>
        /// <param name="values">The features.</param>
        /// <returns>A <see cref="Vote"/> cnsisting of <see cref="Class"/> and certitude.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="values"/> is null.</exception>
        public Vote Execute(FeatureCollection values)
        {
            Accessory.EnsureNotNull("values", values);
            double temp;
            // The first matching rule decides, so the order from Construct matters. Later rules
            // are not consulted once one matches.
            for (int ix = 0; ix < rules.Count; ix++)
            {
                Rule rule = rules[ix];
                // Throws FeatureNotFoundException when the collection lacks a feature that a rule
                // names.
                temp = values[rule.Feature].Value;
                // Thresholds are inclusive: GreaterThan means >= and LowerThan means <=.
                if (rule.Operator == Operator.GreaterThan && temp >= rule.Threshold)
                    return new Vote(rule.Class, rule.Certitude);
                else if (rule.Operator == Operator.LowerThan && temp <= rule.Threshold)
                    return new Vote(rule.Class, rule.Certitude);
            }
            return Vote.Empty;
        }

        /// <summary>
        /// Distinct classes in order of first appearance, with null samples skipped.
        /// </summary>
        private static Class[] FindContainedClasses(LearningSample[] samples)
        {
            List<Class> classes = new List<Class>();
            for (int i = 0; i < samples.Length; i++)
            {
                LearningSample samp = samples[i];
                if (samp != null && !classes.Contains(samp.Class))
                    classes.Add(samp.Class);
            }
            return classes.ToArray();
        }

        /// <summary>
        /// Distinct feature names over all non-null samples, in order of first appearance.
        /// </summary>
        private static string[] FindContainedFeatures(LearningSample[] samples)
        {
            List<string> features = new List<string>();
            for (int i = 0; i < samples.Length; i++)
            {
                LearningSample sam = samples[i];
                if (sam != null)
                    for (int j = 0; j < sam.Features.Count; j++)
                    {
                        string name = sam.Features[j].Name;
                        if (!features.Contains(name))
                            features.Add(name);
                    }
            }
            return features.ToArray();
        }

        // returns the sample with the maximum value of a specific feature, which is not of a specified class
        private static LearningSample FindMaximum(List<LearningSample> samples, string feature, Class filter)
        {
            double max = double.MinValue;
            LearningSample result = null;
            for(int i = 0; i < samples.Count; i++)
            {
                LearningSample sam = samples[i];
                if (sam != null && sam.Class != filter)
                {
                    double curr = sam.Features[feature].Value;
                    // A NaN compares false with every value and would never be picked, so it
                    // throws instead. Intensity features return NaN for empty objects, and such
                    // samples fail here.
                    if (double.IsNaN(curr))
                        throw new NotFiniteNumberException(curr);

                    if (curr > max)
                    {
                        result = sam;
                        max = curr;
                    }
                }
            }
            return result;
        }

        // returns the largest value of a specific feature which is below tMax
        private static double FindMaximum(List<LearningSample> samples, string feature, double tMax)
        {
            // Returns double.MinValue if nothing lies below tMax. Construct calls this only when
            // the overall minimum is below tMax, so a value always exists.
            double max = double.MinValue;
            for (int i = 0; i < samples.Count; i++)
            {
                LearningSample sam = samples[i];
                if (sam != null)
                {
                    double curr = sam.Features[feature].Value;
                    if (curr < tMax && curr > max)
                    {
                        max = curr;
                    }
                }
            }
            return max;
        }

        // returns the sample with the minimum value of a specific feature, which is not of a specified class
        private static LearningSample FindMinimum(List<LearningSample> samples, string feature, Class filter)
        {
            double min = double.MaxValue;
            LearningSample result = null;
            for (int i = 0; i < samples.Count; i++)
            {
                LearningSample sam = samples[i];
                if (sam != null && sam.Class != filter)
                {
                    double curr = sam.Features[feature].Value;
                    if (double.IsNaN(curr))
                        throw new NotFiniteNumberException(curr);

                    if (curr < min)
                    {
                        result = sam;
                        min = curr;
                    }
                }
            }
            return result;
        }

        // returns the smallest value of a specific feature which is above tMin
        private static double FindMinimum(List<LearningSample> samples, string feature, double tMin)
        {
            // Returns double.MaxValue if nothing lies above tMin. Construct calls this only when
            // the overall maximum is above tMin.
            double min = double.MaxValue;
            for (int i = 0; i < samples.Count; i++)
            {
                LearningSample sam = samples[i];
                if (sam != null)
                {
                    double curr = sam.Features[feature].Value;
                    if (curr > tMin && curr < min)
                    {
                        min = curr;
                    }
                }
            }
            return min;
        }

        /// <summary>
        /// Counts the samples the rule covers, but returns 0 as soon as it covers one of another
        /// class. The result is either an error-free coverage count or 0.
        /// </summary>
        private static int Test(List<LearningSample> samples, Rule rule)
        {
            double currVal;
            int correct = 0;
            bool result;
            for (int i = 0; i < samples.Count; i++)
            {
                LearningSample sam = samples[i];
                if (sam != null)
                {
                    currVal = sam.Features[rule.Feature].Value;
                    if (rule.Operator == Operator.GreaterThan && currVal >= rule.Threshold)
                        result = true;
                    else if (rule.Operator == Operator.LowerThan && currVal <= rule.Threshold)
                        result = true;
                    else
                        result = false;

                    if (result)
                    {
                        if (sam.Class != rule.Class)
                            return 0;
                        correct++;
                    }
                }
            }
            return correct;
        }

        #endregion Methods

        #region Nested Types

        /// <summary>
        /// Represents a collection of <see cref="Rule"/>s and cannot be changed.
        /// </summary>
        [Serializable]
        public sealed class RuleCollection : ReadOnlyCollection<Rule>
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="RuleCollection"/> class.
            /// </summary>
            /// <param name="rules">The internal representation / buffer of the <see cref="RuleCollection"/> which shall not be changed anymore.</param>
            public RuleCollection(Rule[] rules) : base(rules, true)
            {
            }

            /// <summary>
            /// This method has been intentionally disabled and must not be called.
            /// </summary>
            /// <param name="comparer"></param>
            public override void Sort(IComparer<Rule> comparer)
            {
                // Sorting would change which rule matches first in Execute.
                throw new InvalidOperationException();
            }

            /// <summary>
            /// This method has been intentionally disabled and must not be called.
            /// </summary>
            /// <param name="index"></param>
            /// <param name="count"></param>
            /// <param name="comparer"></param>
            public override void Sort(int index, int count, IComparer<Rule> comparer)
            {
                throw new InvalidOperationException();
            }

            /// <summary>
            /// This method has been intentionally disabled and must not be called.
            /// </summary>
            /// <param name="comparison"></param>
            public override void Sort(Comparison<Rule> comparison)
            {
                throw new InvalidOperationException();
            }
        }

        #endregion Nested Types
    }

    /// <summary>
    /// Represents a classification decision rule used by the <see cref="HierarchicalClassifier"/>.
    /// </summary>
    public class Rule
    {
        #region Fields

        private double certitude;
        private double threshold;
        private string feature;
        private Operator op;
        private Class cls;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Rule"/> class.
        /// </summary>
        /// <param name="cls">The class.</param>
        /// <param name="op">The operator.</param>
        /// <param name="feature">The feature.</param>
        /// <param name="threshold">The threshold.</param>
        /// <param name="certitude">The certitude.</param>
        /// <exception cref="ArgumentNullException"><paramref name="cls"/> is null.</exception>
        public Rule(Class cls, Operator op, string feature, double threshold, double certitude)
        {
            // Only the class is checked; feature and threshold are taken as given.
            Accessory.EnsureNotNull("cls", cls);
            this.threshold = threshold;
            this.certitude = certitude;
            this.feature = feature;
            this.cls = cls;
            this.op = op;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the certitude.
        /// </summary>
        /// <value>The certitude.</value>
        public double Certitude { get { return certitude; } }
        
        /// <summary>
        /// Gets the class.
        /// </summary>
        /// <value>The class.</value>
        public Class Class { get { return cls; } }
        
        /// <summary>
        /// Gets the feature.
        /// </summary>
        /// <value>The feature.</value>
        public string Feature { get { return feature; } }
        
        /// <summary>
        /// Gets the operator.
        /// </summary>
        /// <value>The operator.</value>
        public Operator Operator { get { return op; } }
        
        /// <summary>
        /// Gets the threshold.
        /// </summary>
        /// <value>The threshold.</value>
        public double Threshold { get { return threshold; } }

        #endregion Properties
    }

    /// <summary>
    /// Represents a collection of <see cref="Rule"/>s.
    /// </summary>
    [Serializable]
    public class RuleCollection : Collection<Rule>
    {
        #region Methods

        /// <summary>
        /// Finds the contained classes.
        /// </summary>
        /// <returns>A <see cref="Class"/> array of the <see cref="RuleCollection"/>'s <see cref="Rule"/>s.</returns>
        public Class[] FindContainedClasses()
        {
            // Distinct classes in order of first appearance among the rules.
            List<Class> classes = new List<Class>();
            for (int i = 0; i < Count; i++)
            {
                Rule rule = this[i];
                if (!classes.Contains(rule.Class))
                    classes.Add(rule.Class);
            }
            return classes.ToArray();
        }

        /// <summary>
        /// Finds the contained features.
        /// </summary>
        /// <returns>A <see cref="String"/> array of the <see cref="RuleCollection"/>'s <see cref="Rule"/>s.</returns>
        public string[] FindContainedFeatures()
        {
            // Distinct feature names in order of first appearance among the rules.
            List<string> features = new List<string>();
            for (int i = 0; i < Count; i++)
            {
                Rule rule = this[i];
                if (!features.Contains(rule.Feature))
                    features.Add(rule.Feature);
            }
            return features.ToArray();
        }

        #endregion Methods
    }
}
