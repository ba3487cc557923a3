/*
 * An enemy that starts walking left or right at random and keeps moving that way. It turns around
 * when it hits something solid that it may not dig, or anything solid while it is a tutorial
 * enemy.
 */
using UnityEngine;

public class Digger_BadGuy_Horizontal : Digger_BadGuy
{
	public bool isTutorial;

	protected override void OnEnable()
	{
		base.OnEnable();
		isTutorial = false;
		currentMoveDirection = Random.value < 0.5f ? DiggerMoveDirection.Left : DiggerMoveDirection.Right;
	}

	protected override void Update()
	{
		base.Update();
		if (isDead || LM.inst.currentState != LevelState.Playing || UIContainer.currentContainer != null)
			return;

		if (IsCollidingWithSomethingSolid && (isTutorial || currentTile.isInvincible || !currentTile.canAiDig))
		{
			moving = false;
			ChangeDirection(currentMoveDirection == DiggerMoveDirection.Left ? DiggerMoveDirection.Right : DiggerMoveDirection.Left);
		}
		if (!moving)
			Move(currentMoveDirection);
	}
}
