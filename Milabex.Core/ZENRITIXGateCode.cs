namespace Milabex.Core
{
    /// <summary>
    /// Op codes of the gate programs that the gate editor compiles and the reprocess kernel runs
    /// (the values of the op code table in the gate editor: PSH 1, LKP 2, SUB 3, ADD 4, MUL 5, DIV 6, SWP 7, MIN 8, MAX 9, PSHF 0x10, RET 0xff).
    /// </summary>
    public enum ZENRITIXGateCode : byte
    {
        NOP = 0x00,
        PUSH_PROPERTY = 0x01,
        FIND = 0x02,
        SUBTRACT = 0x03,
        ADD = 0x04,
        MULTIPLY = 0x05,
        DIVIDE = 0x06,
        SWAP = 0x07,
        MIN = 0x08,
        MAX = 0x09,
        PUSH_FLOAT_PROPERTY = 0x10,
        RETURN = 0xff
    }
}
