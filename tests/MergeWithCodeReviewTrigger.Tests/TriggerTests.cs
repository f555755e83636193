/*
 * Runs the built trigger program as a child process through dotnet, passing the merge source in
 * PLASTIC_MERGE_SOURCE and a temporary data file path in CM_DATA, then checks its exit code and
 * standard output. Run builds that environment for each case, and the last test calls StringHelper
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace MergeWithCodeReviewTrigger.Tests
{
    public class TriggerTests
    {
        private static int Run(string source, bool cmOnPath, out string output)
        {
            string data = Path.GetTempFileName();
            // Only branch 11 has a review with status 1, and the tests expect only a source on
            // that branch to merge; branch 10 has no review.
            File.WriteAllLines(data, new string[]
            {
                "branch default@localhost:8087 id=11 name=/main/SCM-12",
                "review default@localhost:8087 id=21 targetid=11 status=1",
                "branch default@localhost:8087 id=10 name=/main/dev/SCM-12",
                "branch default@localhost:8087 id=12 name=/main/task002",
                "review default@localhost:8087 id=22 targetid=12 status=0"
            });
            // Climbs five folders up from the test output directory to reach the stubs folder.
            string stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs"));
            ProcessStartInfo info = new ProcessStartInfo("dotnet", typeof(StringHelper).Assembly.Location);
            info.RedirectStandardOutput = true;
            info.Environment["PLASTIC_MERGE_SOURCE"] = source;
            // The stubs folder is put first, joined with a colon as on Unix; with cmOnPath false,
            // PATH is emptied instead.
            info.Environment["PATH"] = cmOnPath ? stubs + ":" + Environment.GetEnvironmentVariable("PATH") : string.Empty;
            info.Environment["CM_DATA"] = data;
            using (Process process = Process.Start(info))
            {
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // The data file is deleted only after the child has exited, since the child reads
                // it.
                File.Delete(data);
                return process.ExitCode;
            }
        }

        [Fact]
        public void ApprovedBranchMergesAndUnderReviewBranchIsStopped()
        {
            string output;
            Assert.Equal(0, Run("cs:5@br:/main/SCM-12@default@localhost:8087", true, out output));
            Assert.Equal(string.Empty, output);
            Assert.Equal(1, Run("cs:7@br:/main/task002@default@localhost:8087", true, out output));
            Assert.Equal("Approved code review not found for branch:/main/task002 (branchid:12)\n", output);
        }

        /// <summary>
        /// With no cm on PATH, the branch id cannot be found, so the message shows an empty
        /// branchid.
        /// </summary>
        [Theory]
        [InlineData("cs:6@br:/main/dev/SCM-12@default@localhost:8087", true, "/main/dev/SCM-12 (branchid:10)")]
        [InlineData("cs:5@br:/main/SCM-12@def'ault@localhost:8087", false, "/main/SCM-12 (branchid:)")]
        public void SourceWithoutItsOwnApprovedReviewIsStopped(string source, bool cmOnPath, string branch)
        {
            string output;
            Assert.Equal(1, Run(source, cmOnPath, out output));
            Assert.Equal(string.Format("Approved code review not found for branch:{0}\n", branch), output);
        }

        [Fact]
        public void GetListStringResultsSplitsWindowsOutput()
        {
            // Windows line endings must leave neither a trailing empty entry nor a stray carriage
            // return.
            List<string> lines = StringHelper.GetListStringResults("10:/main/a\r\n11:/main/b\r\n");
            Assert.Equal(new List<string> { "10:/main/a", "11:/main/b" }, lines);
        }
    }
}
