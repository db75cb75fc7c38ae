using System;

namespace RLT
{
    class OperationProgress: EventArgs
    {
        private int progressPrecentage;
        private string currentFileName;

        public OperationProgress(int current, int total, string filename = "Unknown File Name")
        {
            progressPrecentage = (current * 100) / total;
            currentFileName = filename;
        }

        public OperationProgress(int progress, string filename = "Unknown File Name")
        {
            progressPrecentage = progress;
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
                return progressPrecentage;
            }
        }
    }
}
