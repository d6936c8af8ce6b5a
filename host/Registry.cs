// The start's registry of what the engine would load from the built game: every scene the code loads by name
// and every prefab or asset it loads by path, each built in code (see the files beside this one).
public partial class GameHost
{
	static void RegisterScenes()
	{
		RegisterMenuScenes();
		RegisterWorldMapScenes();
		RegisterBattleScenes();
	}

	static void RegisterPrefabs()
	{
		Build.ClearPrefabs();
		RegisterContent();
		RegisterMenuPrefabs();
	}
}
