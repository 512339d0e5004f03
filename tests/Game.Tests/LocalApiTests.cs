// The game's local API (APIManager.ProcessLocal), which answers the requests the game sends to its server.
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Checks that the local answers to purchase requests refuse a buy the funds can't cover and
	/// charge for one they can. Each request goes through GameRun.Api, which runs frames until the
	/// answer arrives. The test then compares the answer's error and remaining funds with vehicle
	/// ownership in the game data and with the server's item list.
	/// </summary>
	public class LocalApiTests
	{
		private static GameRun Menu()
		{
			var game = new GameRun();
			game.Runner.Start("Menu");
			game.Runner.Wait(2f);
			return game;
		}

		[Fact]
		public void BuyingNeedsEnoughFunds()
		{
			using (GameRun game = Menu())
			{
				GameDataProperties data = GameObject.Find("_GameData_").GetComponent<GameDataProperties>();
				APIResponse r = game.Api("/buyvehicle/", "itemid", 1);
				Assert.False(r.IsResponseSuccess());
				Assert.Equal("errNoFunds", r.Error);
				Assert.Equal(500L, r.Dict["funds"]);
				Assert.False(data.GetVehicle(1).Owned);

				r = game.Api("/buyitem/", "itemid", 10);
				Assert.Equal("errNoFunds", r.Error);
				Assert.DoesNotContain(10, APIManager.Instance.Items as System.Collections.Generic.List<int>);

				// Funds are set on the server side only. The answers show the charges: 30000 less
				// the vehicle leaves 5000, so it cost 25000, and the item then takes 2000 more,
				// leaving 3000.
				APIManager.Instance.Funds = 30000;
				r = game.Api("/buyvehicle/", "itemid", 1);
				Assert.True(r.IsResponseSuccess());
				Assert.Equal(5000L, r.Dict["funds"]);
				Assert.True(data.GetVehicle(1).Owned);
				r = game.Api("/buyitem/", "itemid", 10);
				Assert.True(r.IsResponseSuccess());
				Assert.Equal(3000L, r.Dict["funds"]);
				Assert.Contains(10, APIManager.Instance.Items as System.Collections.Generic.List<int>);
			}
		}
	}
}
