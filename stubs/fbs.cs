// Stand-in for the fbs namespace that CrazyHoopGameMode and ColoredHoopsMode import; they use
// nothing from it. Compiled into the game's assembly, where an empty namespace can be seen.
namespace fbs { }
