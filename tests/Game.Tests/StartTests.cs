// J5 through the bootstrap of the example's scene: a finger on the grid mines a block or places the selected one.
using System.Linq;
using Assets.Code.Currency;
using Assets.Code.Screens.Bindings;
using Code.Blocks;
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests {
  public class StartTests {
    public StartTests() => Scene.reset();

    static void touch(int x, int y, int frames) {
      Host.setMouse(new Vector3(960 + x * 108, 540 + y * 108, 0));
      Host.setKey(KeyCode.Mouse0, true);
      Host.steps(frames);
      Host.setKey(KeyCode.Mouse0, false);
      Host.step();
    }

    [Fact]
    public void J5_a_mined_block_reaches_the_inventory_and_a_placed_one_leaves_it() {
      var game = DemoScene.build();
      Host.step();
      var grid = game.get<BlockGridManager>("grid");
      var inventory = game.blockInventory;
      string cell(int x, int y) => grid.getBlock(new Point2D(x, y)).fold("empty", b => b.blockType.name);

      touch(1, 0, 10);
      Assert.Equal("dirt", cell(1, 0));
      Assert.Empty(inventory.blocksOwned);

      touch(1, 0, 40);
      Assert.Equal("empty", cell(1, 0));
      var dirt = inventory.blocksOwned.Keys.Single();
      Assert.Equal(1u, inventory.amountOfBlocks(dirt));

      touch(3, 0, 1);
      Assert.Equal("dirt", cell(3, 0));
      Assert.Empty(inventory.blocksOwned);

      touch(4, 0, 1);
      Assert.Equal("empty", cell(4, 0));
    }
  
    [Fact]
    public void J21_a_coins_button_goes_to_billing_which_answers_unpaid() {
      var game = DemoScene.build();
      Host.step();
      var shopTab = game.get<MinecraftPausePanelBinding>("pausePanel").get<MinecraftPausePanelBinding.Tab>("shopTab");
      shopTab.header.get<UIClickForwarder>("_clickForwarder").OnPointerClick(new PointerEventData());
      var button = shopTab.panel.GetComponentInChildren<BuyCoinsButton>();
      button.button.OnPointerClick(new PointerEventData());
      Host.steps(90);
      Assert.Equal(100, game.coins.savedCoins);
      Assert.Equal(100, game.coins.viewCoins);

      game.iab.approveNextPurchase(game.get<com.tinylabproductions.TLPGame.Purchases.VirtualCurrencyIAP[]>("coinsIAPs")[0]);
      button.button.OnPointerClick(new PointerEventData());
      Host.steps(90);
      Assert.Equal(200, game.coins.savedCoins);
      Assert.Equal(200, game.coins.viewCoins);
    }
  }
}
