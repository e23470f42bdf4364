/*
 * Checks that chains of C# script steps are compiled and run in order, both directly and in the
 * background. Each test writes its script sources into a fresh temporary folder and saves them as
 * a chain file. The chain is then loaded back from that file and run through ChainExecutor.
 * RunInBackground blocks on a ManualResetEvent that the ProcessFinished handler sets. The
 * constructor creates the folder and Dispose deletes it with all its files, and xUnit builds one
 * instance per test, so tests never share scripts.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.CSharp;
using SharpAccessory.Imaging.Automation;
using Xunit;

namespace SharpAccessory.Tests.Imaging
{
    /// <summary>
    /// Runs chains of script files that the tests write.
    /// </summary>
    public class ScriptCompilerTests : IDisposable
    {
        /// <summary>
        /// Prepended to every script so that its base classes, processors and features resolve; the
        /// trailing newline puts the class declaration on its own line.
        /// </summary>
        private const string Usings = "using SharpAccessory.Imaging.Automation; using SharpAccessory.Imaging.Processors; " +
                                      "using SharpAccessory.Imaging.Segmentation; using SharpAccessory.Imaging.Classification.Features.Size;\n";

        // segments at the threshold given as the step's first argument
        private const string Segment = Usings + @"
public class Segment : LocalProcessBase
{
    public Segment() : base(""Segment"") { }
    public override ProcessResult Execute(ProcessExecutionParams p)
    {
        var gray = new GrayscaleProcessor(p.Bitmap, RgbToGrayscaleConversion.Mean);
        return new ProcessResult(new[] { new ThresholdSegmentation().Execute(gray, int.Parse(p.Arguments[0].Value)) });
    }
}";

        // keeps the objects of the step before with less than 50 pixels
        private const string Filter = Usings + @"
public class Filter : LocalProcessBase
{
    public Filter() : base(""Filter"") { }
    public override ProcessResult Execute(ProcessExecutionParams p)
    {
        ObjectLayer layer = p.Layers[0];
        ObjectPixels.ProcessLayer(layer);
        return new ProcessResult(new[] { layer.CreateAbove(""ObjectPixels"", 0, 50, false) });
    }
}";

        /// <summary>
        /// A new GUID name per instance keeps the script and chain files of each test apart.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// A 20×10 image with a 4×4 square of gray 200 (x and y from 2 to 5) on a background of 20,
        /// so threshold 100 gives two objects: the square (16 pixels) and the background (184).
        /// </summary>
        private readonly System.Drawing.Bitmap image = Images.Gray(20, 10, (x, y) => x >= 2 && x < 6 && y >= 2 && y < 6 ? 200 : 20);

        public ScriptCompilerTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// A step with a null threshold gets no arguments; otherwise it gets one "Threshold"
        /// argument, which Segment reads as Arguments[0]. The chain is saved and loaded again, so
        /// every test also runs the file round trip.
        /// </summary>
        private ImageProcessingChain Chain(params (string name, string source, string threshold)[] steps)
        {
            var chain = ImageProcessingChain.Empty;
            foreach (var step in steps)
            {
                string file = Path.Combine(folder, step.name + ".cs");
                File.WriteAllText(file, step.source);
                var arguments = step.threshold == null ? new Collections.KeyValuePair[0]
                                                       : new[] { new Collections.KeyValuePair { Key = "Threshold", Value = step.threshold } };
                chain.ProcessingSteps.Add(new ImageProcessingStep(step.name, file, arguments));
            }
            string chainFile = Path.Combine(folder, "chain.xml");
            chain.SaveToFile(chainFile);
            return ImageProcessingChain.FromFile(chainFile);
        }

        /// <summary>
        /// Both handlers are attached before BeginExecute so that no event is missed. The
        /// two-minute wait fails the test instead of hanging if ProcessFinished never fires.
        /// </summary>
        private static ProcessFinishedEventArgs RunInBackground(ChainExecutor executor, ProcessExecutionParams p, Action<ProcessProgressChangedEventArgs> progress = null)
        {
            ProcessFinishedEventArgs finished = null;
            using (var done = new ManualResetEvent(false))
            {
                executor.ProgressChanged += (sender, e) => progress?.Invoke(e);
                executor.ProcessFinished += (sender, e) => { finished = e; done.Set(); };
                executor.BeginExecute(p);
                Assert.True(done.WaitOne(TimeSpan.FromMinutes(2)));
            }
            return finished;
        }

        [Fact]
        public void Execute_RunsTheStepsInOrderAndHandsOnTheLayers()
        {
            var chain = Chain(("Segment", Segment, "100"), ("Filter", Filter, null));

            // Execute runs synchronously and returns the last step's result.
            var result = new ChainExecutor(chain, "chain").Execute(new ProcessExecutionParams(image));

            var layer = Assert.Single(result.Layers);
            var square = Assert.Single(layer.Objects);
            // The square keeps its 4×4 = 16 pixels, and (3,3) lies inside it; the 184-pixel
            // background is dropped by Filter's 0–50 range.
            Assert.Equal(16, square.Features["ObjectPixels"].Value);
            Assert.Equal(square.Id, layer.Map[3, 3]);
        }

        [Fact]
        public void BeginExecute_ReportsEachStepDeliversTheResultAndCanBeCancelled()
        {
            var chain = Chain(("Segment", Segment, "100"), ("Filter", Filter, null));
            var texts = new List<string>();

            var finished = RunInBackground(new ChainExecutor(chain, "chain"), new ProcessExecutionParams(image), e => texts.Add(e.Text + e.ProgressPercentage));

            // Each step reports at its start and end, and each of the two steps covers 50 percent,
            // giving 0, 50, 50 and 100.
            Assert.Equal(new[] { "Executing Segment...0", "Executing Segment...50", "Executing Filter...50", "Executing Filter...100" }, texts);
            Assert.Null(finished.Exception);
            Assert.False(finished.Cancelled);
            Assert.Single(Assert.Single(finished.Result.Layers).Objects);

            var executor = new ChainExecutor(chain, "chain");
            // Cancel is called from the first progress report, and the assertions expect Segment's
            // two objects instead of Filter's single one.
            var cancelled = RunInBackground(executor, new ProcessExecutionParams(image), e => executor.Cancel());
            Assert.True(cancelled.Cancelled);
            Assert.Equal(2, Assert.Single(cancelled.Result.Layers).Objects.Count);
        }

        [Fact]
        public void BeginExecute_OfAScriptThatDoesNotCompile_FinishesWithTheCompilerMessage()
        {
            // A syntax error makes compilation fail before any step runs.
            var chain = Chain(("Broken", "public class Broken { int x = }", null));

            var finished = RunInBackground(new ChainExecutor(chain, "chain"), new ProcessExecutionParams(image));

            Assert.IsType<InvalidOperationException>(finished.Exception);
            // The message must name the script file and carry the compiler's error code.
            Assert.Contains("Broken.cs", finished.Exception.Message);
            Assert.Contains("CS1525", finished.Exception.Message);
        }

        [Fact]
        public void LibPath_GivesTheScriptsTheAssembliesOfAFolder()
        {
            string lib = Directory.CreateDirectory(Path.Combine(folder, "lib")).FullName;
            string helper = Path.Combine(folder, "Helper.cs");
            // Bright returns 100, the same threshold the other tests pass as an argument.
            File.WriteAllText(helper, "public static class Thresholds { public static int Bright() { return 100; } }");
            var parameters = new CompilerParameters { OutputAssembly = Path.Combine(lib, "Thresholds.dll") };
            using (var provider = new CSharpCodeProvider())
                Assert.False(provider.CompileAssemblyFromFile(parameters, helper).Errors.HasErrors);
            // The script now calls Thresholds instead of reading an argument, so it compiles only
            // if the assemblies in LibPath are referenced.
            var chain = Chain(("Segment", Segment.Replace("int.Parse(p.Arguments[0].Value)", "Thresholds.Bright()"), null));

            var result = new ChainExecutor(chain, "chain") { LibPath = lib }.Execute(new ProcessExecutionParams(image));

            // The square and the background, as at threshold 100.
            Assert.Equal(2, Assert.Single(result.Layers).Objects.Count);
        }
    }
}
