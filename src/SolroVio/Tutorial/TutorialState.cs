namespace SolroVio.Tutorial
{
    /// <summary>
    /// Done is zero, so a default or reset value reads as a finished tutorial.
    /// </summary>
    public enum TutorialState
    {
        Done,                 // 튜토리얼 완료
        Level_1,              // 자리없음
        Level_2_1,            // 자리는 생겼는데, 대화버튼 클릭가능
        Level_2_2,            // 자리도 생겼는데, 대화버튼 클릭불가능
        Level_3,              // 손님이 입장했음
        Level_4,              // 업그레이드 완료
    }
}
