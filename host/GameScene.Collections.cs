// The game scene's collections: prize lines and prizes, puzzles (the piece board and the puzzle
// prefabs with their rewards) and their screens.
using UnityEngine;
using static SceneBuild;

public static partial class GameScene
{
	private static void build_collections()
	{
		build_puzzles();
	}

	private static void build_puzzles()
	{
		PuzzleManager puzzle_manager = manager<PuzzleManager>();
		GameObject board = obj("PuzzleBoard", puzzle_manager.gameObject);
		for (int i = 0; i < 4; i++)
			add<MeshRenderer>(obj("Piece" + i.ToString("00"), board));

		Puzzle[] puzzles = new Puzzle[2];
		for (int i = 0; i < puzzles.Length; i++)
		{
			GameObject reward = prefab("PuzzleReward" + i);
			BonusItemWithGenericReward bonus = add<BonusItemWithGenericReward>(reward, new
			{
				m_name = "Puzzle reward " + i,
				m_reward_tiers = new object[] { new { m_currency_amount = 100 }, new { m_currency_amount = 200 } },
			});
			puzzles[i] = add<Puzzle>(prefab("Puzzle" + i), new
			{
				m_puzzle_id = i,
				m_puzzle_name = "Puzzle " + (i + 1),
				m_story_number = 0,
				m_puzzle_completion_bonus = bonus,
				m_final_puzzle_in_story = i == puzzles.Length - 1,
			});
		}
		set(puzzle_manager, new { m_puzzle_parent = board, m_puzzles = puzzles });
	}
}
