/*
 * Normalises the text output of cm commands by removing line breaks, lowercasing and splitting it
 * into one entry per line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace MergeWithCodeReviewTrigger
{
    public static class StringHelper
    {
        public static string Clean(string s)
        {
            StringBuilder cleanString = new StringBuilder(s);
            cleanString.Replace("\r\n", String.Empty);
            cleanString.Replace("\n", String.Empty);
            cleanString.Replace("\r", String.Empty);
            return cleanString.ToString().ToLower();
        }

        public static ArrayList GetListResults(string cmdresult, bool bLowerCase)
        {
            // An empty output yields an empty list rather than a list holding one empty string.
            if (cmdresult.Equals(string.Empty))
                return new ArrayList();

            // Only a single trailing line break is removed, so no empty entry follows the last
            // line. A lone "\n" is shorter than two characters and is not trimmed, so it splits
            // into two empty entries.
            if (cmdresult.Length >= 2)
            {
                if (cmdresult.Substring(cmdresult.Length - 2).Equals("\r\n"))
                {
                    cmdresult = cmdresult.Substring(0, cmdresult.Length - 2);
                }
                else
                {
                    if (cmdresult.Substring(cmdresult.Length - 1).Equals("\n"))
                        cmdresult = cmdresult.Substring(0, cmdresult.Length - 1);
                }
            }

            ArrayList resultlist;

            // CRLF and bare CR are both turned into LF so one split handles every ending, for
            // example "a\r\nb\r\n" becomes ["a","b"].
            cmdresult = cmdresult.Replace("\r\n", "\n");
            cmdresult = cmdresult.Replace("\r", "\n");
            resultlist = new ArrayList(cmdresult.Split('\n'));

            if (bLowerCase)
            {
                for (int i = 0; i < resultlist.Count; i++)
                {
                    resultlist[i] = ((string)resultlist[i]).ToLower();
                }
            }
            return resultlist;
        }

        /// <summary>
        /// Copies the case-preserving ArrayList result into a typed list, keeping the order of
        /// lines.
        /// </summary>
        public static List<string> GetListStringResults(string cmdresult)
        {
            List<string> resultlist = new List<string>();
            ArrayList arrayListResult = GetListResults(cmdresult);
            foreach (string result in arrayListResult)
                resultlist.Add(result);

            return resultlist;
        }
        public static ArrayList GetListResults(string cmdresult)
        {
            return GetListResults(cmdresult, false);
        }
    }
}
