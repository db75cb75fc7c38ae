/*
 * Progress event data holding a whole-number percentage and a file name, computed from a current
 * and total count or passed in directly.
 */
using System;

namespace RLT
{
    class OperationProgress: EventArgs
    {
        private int progressPercentage;
        private string currentFileName;

        public OperationProgress(int current, int total, string filename = "Unknown File Name")
        {
            // Integer arithmetic truncates, so 3 of 8 gives 300 / 8 = 37; a total of zero throws
            // DivideByZeroException.
            progressPercentage = (current * 100) / total;
            currentFileName = filename;
        }

        public OperationProgress(int progress, string filename = "Unknown File Name")
        {
            progressPercentage = progress;
            currentFileName = filename;
        }

        public string FileName
        {
            get
            {
                return currentFileName;
            }
        }

        public int Progress
        {
            get
            {
                return progressPercentage;
            }
        }
    }
}
