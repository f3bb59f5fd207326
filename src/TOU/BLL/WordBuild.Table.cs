using System;

namespace JALLEREN.Tool
{
    public partial class WordBuild
    {
        public void InsertTable_sec(string name, int rows, int columns, float width)
        {
            throw new NotImplementedException("[report]");
        }

        public void InsertTable(string name, int rows, int columns, float width)
        {
            throw new NotImplementedException("[report]");
        }
    }
}
