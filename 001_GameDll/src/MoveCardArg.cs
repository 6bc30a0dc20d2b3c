
namespace GameDll {
    // Token: 0x02000AF1 RID: 2801
    public class MoveCardArg {
        // Token: 0x04002FFD RID: 12285
        public int m_FromIndex = -1;

        // Token: 0x04002FF8 RID: 12280
        public int m_Index = -1;

        // Token: 0x04002FFE RID: 12286
        public int m_SkillIndex = -1;

        // Token: 0x04002FFC RID: 12284
        public StackArg m_StackArg;
    }
}
