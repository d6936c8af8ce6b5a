/// <summary>
/// Demo mission script that sends the player to the demo ending scene.
/// </summary>
public class Mission5DemoScript : Script
{
	public void CompleteGame()
	{
		BattleScene.current.script.sceneToReturn = "demo_end";
	}
}
