namespace SolroVio
{
    /// <summary>
    /// A separate type from SolroVio.Tutorial.ENUM_CAIState, so values don't convert without a
    /// cast.
    /// </summary>
    public enum ENUM_CAIState
    {
        Init,       // 초기화
        PreIdle,    // 가만히 있기
        ActIdle,    // 움직이기
        PreWander,  // 배회하기
        ActWander,  // 움직이기
        PreLeave,   // 떠나기 준비
        Leave       // 떠나기
    }
}
