using System;
using System.Collections.Generic;
using System.Linq;



namespace CreateModule
{
    static class ArgsParser
    {
        /// <summary>
        /// Groups each argument starting with "-" together with the values that follow it. For
        /// example, "-a x y -b" becomes a=[x,y] and b=[]. Values before the first switch are
        /// dropped. A repeated switch yields two options.
        /// </summary>
        public static Option[] ParseArgs(string[] args)
        {
            List<Option> ret = new List<Option>();

            //parse arguments
            int ai = 0;
            List<string> curValues = new List<string>();
            string curName = null;
            while (ai < args.Length)
            {
                if (args[ai].StartsWith("-"))
                {
                    if (curName != null)
                    {
                        ret.Add(new Option(curName, curValues.ToArray()));
                    }

                    // ToArray copies the list, so clearing it here leaves the stored option
                    // untouched.
                    curValues.Clear();
                    curName = args[ai];
                }
                else
                {
                    // Empty arguments are skipped.
                    if (!string.IsNullOrEmpty(args[ai]))
                        curValues.Add(args[ai]);
                }

                ai++;
            }

            if (curName != null)
                ret.Add(new Option(curName, curValues.ToArray()));


            return ret.ToArray();


        }
    }
}
