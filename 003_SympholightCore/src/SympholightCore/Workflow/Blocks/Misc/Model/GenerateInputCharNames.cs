namespace SympholightCore.Workflow.Blocks.Misc.Model{
    public static class GenerateInputChar{
        public static string InputName(int index){
            if (index < 26){
                return ((char)('A' + index)).ToString();
            }
            return string.Format(A.OPS.K(66260), index);
        }
    }
}
