/*
 * Links the flasks to the marker boards and decides the win. Each flask's report lights, on the
 * board matching each ball's type, the part at that flask's index. It then checks whether every
 * ball in every flask is on target. Subscriptions are added in Start and removed in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;

namespace Gameplay.Games.GameBarometer
{
	public class GameBarometer : AbstractGame
	{
		public UnityEvent winEvent;
		[SerializeField] private Board[] boards;
		[SerializeField] private Flask[] flasks;

		private void Start()
		{
			flasks.ToList().ForEach( f =>
			{
				f.Action += UpdateBoards;
			});
		}

		private void UpdateBoards(int flaskId, ValueTuple<int, bool>[] balls)
		{
			balls.ToList().ForEach( ball =>
			{
				// Balls whose type has no matching board are skipped.
				boards.ToList().FirstOrDefault( b => b.type == ball.Item1)?.Activate(new ValueTuple<int, bool>(flaskId, ball.Item2));
			});
			
			CheckWin();
		}

		protected override void Skip()
		{
			boards.ToList().ForEach(b =>
			{
				b.SetWinPosition();
			});

			flasks.ToList().ForEach(f =>
			{
				f.SetWinPosition();
			});
			base.Skip();
			Win();
		}

		private void CheckWin()
		{
			if (!flasks.ToList().All(f => f.CheckWin()))
			{
				return;
			}
			Win();
		}
		
		protected override void Win()
		{
			base.Win();
			winEvent?.Invoke();
		}

		private void OnDestroy()
		{
			flasks.ToList().ForEach( f =>
			{
				f.Action -= UpdateBoards;
			});
		}

		public override void Reset()
		{
			boards.ToList().ForEach(b =>
			{
				b.Reset();
			});

			flasks.ToList().ForEach(f =>
			{
				f.Reset(); 
			});
		}
	}
}
