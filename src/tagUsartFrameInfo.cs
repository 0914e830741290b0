namespace PCSoftware_demo
{
    /// <summary>
    /// The parts of a reply frame that WaiteCmdFB decodes and ReadIntensity reads.
    /// </summary>
    public struct tagUsartFrameInfo
    {
        public byte nCmd;//命令
        public byte nCH;//通道
        public byte nLight3Bit;//光强百位
        public byte nLight2Bit;//光强十位
        public byte nLight1Bit;//光强个位
        public byte nXORHBit;//异或校验高位
        public byte nXORLBit;//异或校验低位
    }
}
