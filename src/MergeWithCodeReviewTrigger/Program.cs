/*
 * Reads the merge source from the PLASTIC_MERGE_SOURCE environment variable, resolves the branch's
 * id with one cm find query and then looks for an approved code review on that id with a second
 * one. The exit code reports the result: 0 when such a review exists, 1 otherwise. StringHelper
 * turns each command's text output into lines.
 */
using Codice.CmdRunner;
using System;
using System.Collections.Generic;

namespace MergeWithCodeReviewTrigger
{
    class Program
    {
        static int Main(string[] args)
        {
            // Parts are split on '@'. For "x@br:/main/task@repo@srv", part 1 gives branch
            // "/main/task" after the first ':', and parts 2 and 3 give repository "repo@srv".
            string[] sourceInfo = Environment.GetEnvironmentVariable("PLASTIC_MERGE_SOURCE").Split('@');
            string fullBranchName = sourceInfo[1].Substring(sourceInfo[1].IndexOf(':') + 1);
            string repoSpec = sourceInfo[2] + "@" + sourceInfo[3];
            // The short name "task" is what the query matches, because the query compares the name
            // field only.
            string shortBranchName = fullBranchName.Substring(fullBranchName.LastIndexOf('/') + 1);
            // An empty id still goes on to the review query, which then matches targetid = ''.
            string branchId = GetBranchIdFromName(fullBranchName, shortBranchName, repoSpec);

            if (!HasBranchCodeReviewApproved(branchId, repoSpec))
            {
                Console.WriteLine(string.Format("Approved code review not found for branch:{0} (branchid:{1})",
                    fullBranchName, branchId));
                return 1;
            }
            return 0;
        }

        private static bool HasBranchCodeReviewApproved(string branchId, string repoSpec)
        {
            // Quoted values are refused rather than embedded in the query text.
            if (ContainsQuote(branchId) || ContainsQuote(repoSpec))
                return false;

            string cmdFindReviews =
                string.Format(
                    "cm find \"review where targetid = '{0}' and status = '1'\" --format=\"OK\" --nototal on repository '{1}'",
                    branchId, repoSpec);

            string cmdOutput = CmdRunner.ExecuteCommandWithStringResult(cmdFindReviews, Environment.CurrentDirectory);

            List<string> reviews = StringHelper.GetListStringResults(cmdOutput);

            foreach (string review in reviews)
            {
                // The --format prints OK for each matching review, so any line starting with it
                // means an approved review was found.
                if (review.StartsWith("OK"))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the id of the first result whose name matches the full path, or an empty string
        /// when there is none.
        /// </summary>
        private static string GetBranchIdFromName(string fullBranchName, string shortBranchName, string repoSpec)
        {
            if (ContainsQuote(shortBranchName) || ContainsQuote(repoSpec))
                return string.Empty;

            string cmdFindBranch = string.Format(
                "cm find \"branch where name = '{0}'\" --format={{id}}:{{name}} --nototal on repository '{1}'",
                shortBranchName, repoSpec);

            string cmdOutput = CmdRunner.ExecuteCommandWithStringResult(cmdFindBranch, Environment.CurrentDirectory);

            List<string> branches = StringHelper.GetListStringResults(cmdOutput);

            foreach (string branch in branches)
            {
                // Each line has the form id:name. Clean also lowercases it, and the comparison
                // below ignores case.
                string[] branchInfo = StringHelper.Clean(branch).Split(':');
                if (string.Equals(branchInfo[1], fullBranchName, StringComparison.OrdinalIgnoreCase))
                    return branchInfo[0];
            }
            return string.Empty;
        }

        private static bool ContainsQuote(string value)
        {
            return value != null && (value.IndexOf('\'') >= 0 || value.IndexOf('"') >= 0);
        }
    }
}
