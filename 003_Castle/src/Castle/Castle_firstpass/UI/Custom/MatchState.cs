/// <summary>
/// Lists match states; HasSymbolAndMatch, 3, equals HasSymbol | HasMatch.
/// </summary>
internal enum MatchState {
    HasSymbol = 1,
    HasMatch = 2,
    HasSymbolAndMatch = 3,
}
