/*
 * Tests the main menu's points, cases, shop, inventory, wheel and characters. Host.ToMenu boots to
 * the menu, optionally after seeding PlayerPrefs, and each fact then calls menu managers found by
 * type. Globals keeps points and case counts in step with PlayerPrefs keys such as bpoints and
 * CasesII_count, so the checks read from either side and from the labels that mirror them. Random
 * outcomes, such as case drops and wheel segments, are checked against the result that was shown
 * or logged, never against a fixed prize.
 */
using System;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void J2_new_install_progress_and_rank()
    {
        Assert.True(Host.ToMenu());
        Assert.Equal(0, (int)Globals.points);
        // A new install starts with one case of each of the four tiers.
        Assert.Equal(new[] { 1, 1, 1, 1 }, new int[] { Globals.CasesI_count, Globals.CasesII_count, Globals.CasesIII_count, Globals.CasesIV_count });
        Assert.Equal("0", Label("bpoints_text").text);
        // At rank 0, the label shows progress toward the next border, 10.
        Assert.Equal("0/10", Label("rank_text").text);
        Assert.Equal("rank0", GameObject.Find("rank_image").GetComponent<Image>().sprite.name);

        // Receiving and spending points write straight through to the "bpoints" pref.
        Globals.receivePoints(30);
        Globals.spendPoints(5);
        Assert.Equal(25, PlayerPrefs.GetInt("bpoints"));
        Assert.Equal(25, (int)Globals.points);
        // Spending the only tier II case leaves the saved count at 0.
        Globals.spendCasesII(1);
        Assert.Equal(0, PlayerPrefs.GetInt("CasesII_count"));

        PlayerPrefs.SetInt("rank", 45);
        StandIn.Frame();
        // The label shows the next border, 110 at rank 45. Beyond the last border it shows the
        // bare rank, as with 3000.
        Assert.Equal("45/110", Label("rank_text").text);
        Assert.Equal("rank2", GameObject.Find("rank_image").GetComponent<Image>().sprite.name);
        PlayerPrefs.SetInt("rank", 3000);
        StandIn.Frame();
        Assert.Equal("3000", Label("rank_text").text);
    }

    [Fact]
    public void J2_rank_borders()
    {
        // Rank borders: values below 0 give -1, 0–9 give 0, 10 starts rank 1, 45 is rank 2, 2499
        // is still rank 10, and 2500 or more gives 11.
        Assert.Equal(new[] { -1, 0, 0, 1, 2, 10, 11, 11 }, new[] { -1, 0, 9, 10, 45, 2499, 2500, 9999 }.Select(Globals.getRang));
    }

    [Fact]
    public void J2_saved_progress_is_loaded()
    {
        // The values are seeded before the menu loads. The tier III count appears on the gloves
        // case label.
        Assert.True(Host.ToMenu(() => { PlayerPrefs.SetInt("bpoints", 500); PlayerPrefs.SetInt("CasesIII_count", 4); }));
        Assert.Equal("500", Label("bpoints_text").text);
        Assert.Equal("4", Label("glovesCase_text").text);
    }

    [Fact]
    public void J4_shop_bundles_spend_points_and_add_cases_to_their_tier()
    {
        Assert.True(Host.ToMenu(() => PlayerPrefs.SetInt("bpoints", 2000)));
        var shop = Find<shopManager>();
        shop.buyKnifeCases_5();
        shop.buyEliteCases_1();
        shop.buyGloveCases_1();
        shop.buyFirearmsCases_1();
        // The costs are 450 for five knife cases, 300 elite, 200 gloves and 500 firearms, so 2000
        // leaves 550.
        Assert.Equal(2000 - 450 - 300 - 200 - 500, (int)Globals.points);
        // Each bundle adds to its own tier: knife to I (1+5), elite to II, gloves to III and
        // firearms to IV.
        Assert.Equal(new[] { 6, 2, 2, 2 }, new int[] { Globals.CasesI_count, Globals.CasesII_count, Globals.CasesIII_count, Globals.CasesIV_count });
        Assert.Equal("550", Label("bpoints_text").text);
        Assert.True(GameObject.Find("success_panel"));
        // Each purchase records a "Purchase" event with AppMetrica.
        Assert.Equal("Purchase", AppMetrica.Instance.events.Last().name);

        // Twenty-five firearms cases cost more than 550, so the not-enough panel appears and
        // neither the points nor the case count change.
        shop.buyFirearmsCases_25();
        Assert.True(GameObject.Find("notenough_panel"));
        Assert.Equal(550, PlayerPrefs.GetInt("bpoints"));
        Assert.Equal(2, (int)Globals.CasesIV_count);
        // The failure event names the shop method that was refused.
        Assert.Equal("buyFirearmsCases_25", AppMetrica.Instance.events.Last().parameters["Failed"]);

        // Adding cash raises the balance without any check; the label goes from 550 to 1550.
        shop.addCash_1000();
        Assert.Equal("1550", Label("bpoints_text").text);
    }

    [Fact]
    public void J5_open_a_case_spends_it_spins_the_strip_and_grants_one_prize()
    {
        Assert.True(Host.ToMenu(() => PlayerPrefs.SetInt("CasesII_count", 0)));
        var cm = Find<CaseManager>();
        cm.selectSlot(1);
        Assert.False(cm.openCase_btn.interactable);
        cm.selectSlot(0);
        Assert.True(cm.openCase_btn.interactable);
        cm.openCase();
        Assert.Equal(0, (int)Globals.CasesI_count);
        Assert.False(cm.openCase_btn.interactable);
        StandIn.Frame();
        var strip = Find<CaseScript>();
        // The spin strip is filled with 200 items.
        Assert.Equal(200, strip.sp.transform.childCount);
        int points = Globals.points, items = PlayerPrefs.GetInt("invKnives_count");
        float x = strip.sp.transform.position.x;
        strip.openCase_btn.onClick.Invoke();
        StandIn.Frames(3);
        // Within three frames of pressing, the strip has started moving left.
        Assert.True(strip.sp.transform.position.x < x);
        // Waits for the strip object to be destroyed, which Unity's object check reports as false.
        Assert.True(StandIn.Until(() => !strip, 600));
        StandIn.Frame();
        string prize = Label("finalDrop/name").text;
        Assert.True(GameObject.Find("dropPan"));
        // A numeric prize name means points were paid and no item was added. Otherwise one knife
        // is added to inventory slot 1, and its sprite, looked up by id minus one, carries the
        // prize name.
        if (int.TryParse(prize, out int p))
            Assert.Equal((points + p, items), ((int)Globals.points, PlayerPrefs.GetInt("invKnives_count")));
        else
            Assert.Equal((points, items + 1, prize), ((int)Globals.points, PlayerPrefs.GetInt("invKnives_count"), Scenes.KnifeSprites[PlayerPrefsX.GetIntArray("knives_slotsID")[1] - 1].name));
        // The case objects are cleared away after the drop.
        Assert.Equal(0, GameObject.Find("case_parent").transform.childCount);
        Assert.Empty(Unexpected());
    }

    [Fact]
    public void J6_inventory_equip_sell_add_and_keep()
    {
        Assert.True(Host.ToMenu());
        var inv = Find<invManager>();
        // A new install has one knife in slot 0, slot 1 is hidden, and selling is disabled.
        Assert.True(inv.knives_slots[0].gameObject.activeSelf);
        Assert.False(inv.knives_slots[1].gameObject.activeSelf);
        Assert.False(inv.sellitem_btn.interactable);
        inv.AddItem(2);
        inv.AddItem(12);
        inv.AddItemGloves(3);
        // AddItem fills the next free slot, so item 2, "Metallic", lands in slot 1 and item 12 in
        // slot 2.
        Assert.Equal("Metallic", inv.knives_slots[1].transform.Find("ItemName").GetComponent<Text>().text);

        inv.knives_slots[1].isOn = true;
        // Turning on the toggle of slot 1 equips item 2 and shows that slot's check mark.
        Assert.Equal(2, PlayerPrefs.GetInt("curr_invID"));
        Assert.True(inv.knives_checks[1].activeSelf);
        Assert.Equal("Sell $10", inv.cost_texts[2].text);
        inv.selectSlot_gloves(1);
        Assert.Equal("Confirm\n\nSell Weapon, $10", inv.cost_texts[1].text);
        // Selling slot 1 pays 10, shifts item 12 down into index 1 and zeroes index 2. Equipment
        // falls back to slot 0, which holds item 1.
        inv.sellitem_btn.onClick.Invoke();
        Assert.Equal(10, (int)Globals.points);
        Assert.Equal(new[] { 1, 12, 0 }, PlayerPrefsX.GetIntArray("knives_slotsID").Take(3));
        Assert.Equal((2, 0, 1), (PlayerPrefs.GetInt("invKnives_count"), PlayerPrefs.GetInt("curr_invSlot"), PlayerPrefs.GetInt("curr_invID")));

        // The gloves sale pays 20 more (10 → 30) and lowers the gloves count to 1.
        inv.SellItemGloves();
        Assert.Equal(30, (int)Globals.points);
        Assert.Equal(1, PlayerPrefs.GetInt("invGloves_count"));

        // Inventory is capped at 50 knives: after 2 existing items and 60 more adds, the count
        // stops at 50.
        for (int i = 0; i < 60; i++) inv.AddItem(3);
        Assert.Equal(50, PlayerPrefs.GetInt("invKnives_count"));

        // After saving and reloading the menu, all 50 slots come back and the last one, index 49,
        // is visible.
        PlayerPrefs.Save();
        Assert.True(Host.ToMenu());
        Assert.Equal(50, Find<invManager>().knives_slotsID.Count(id => id != 0));
        Assert.True(Find<invManager>().knives_slots[49].gameObject.activeSelf);
    }

    [Fact]
    public void J7_daily_wheel_spins_pays_and_waits_eight_hours()
    {
        Assert.True(Host.ToMenu());
        var rm = Find<roulleteManager>();
        rm.openWheel();
        // Two frames let the wheel open before its button is checked.
        StandIn.Frames(2);
        var wheel = Find<RouletteScript>();
        Assert.True(wheel.spin_btn.interactable);
        Assert.Equal("Spin", wheel.spin_waitTime.text);
        int points = Globals.points, c1 = Globals.CasesI_count, c3 = Globals.CasesIII_count;
        wheel.spin_btn.onClick.Invoke();
        // The spin time is saved under "PlayTime"; the cooldown is worked out from it.
        Assert.True(PlayerPrefs.HasKey("PlayTime"));
        // Waits for the logged result line, for example "roulette (5)".
        Assert.True(StandIn.Until(() => StandIn.log.Any(l => l.StartsWith("roulette (")), 3000));
        StandIn.Frame();
        string segment = StandIn.log.Last(l => l.StartsWith("roulette ("));
        var rewards = new[] { (0, 0, 0), (100, 0, 0), (0, 1, 0), (0, 0, 1), (250, 0, 0), (0, 2, 0), (0, 0, 2), (500, 0, 0), (0, 3, 0), (0, 0, 3) };
        // Substring(10) drops the ten characters of "roulette (", and TrimEnd drops the ")",
        // leaving n from 1 to 10.
        int n = int.Parse(segment.Substring(10).TrimEnd(')'));
        Assert.Equal(rewards[n - 1], ((int)Globals.points - points, Globals.CasesI_count - c1, Globals.CasesIII_count - c3));
        // Segment 1 pays nothing and leaves the button enabled. Any other segment starts an 8-hour
        // wait, shown as 7:59:ss just after the spin.
        Assert.Equal(n == 1, wheel.spin_btn.interactable);
        if (n != 1) Assert.Matches(@"^0?7:59:\d\d", wheel.spin_waitTime.text);

        // Moving the saved time back 9 hours, past the 8-hour wait, re-enables the button after
        // one frame.
        PlayerPrefs.SetString("PlayTime", Convert.ToString(DateTime.Now.AddHours(-9)));
        StandIn.Frame();
        Assert.True(wheel.spin_btn.interactable);

        wheel.closeSpin();
        // With the web turned off, a freshly opened wheel shows "No connection" and cannot be
        // spun.
        Web(false);
        Assert.True(Host.ToMenu());
        Find<roulleteManager>().openWheel();
        StandIn.Frames(2);
        Assert.Equal("No connection", Find<RouletteScript>().spin_waitTime.text);
        Assert.False(Find<RouletteScript>().spin_btn.interactable);
    }

    [Fact]
    public void J8_characters_get_render_slots_switch_and_stay_locked_by_rank()
    {
        // Gloves item 4 is equipped before the menu loads; its texture is checked at the end.
        Assert.True(Host.ToMenu(() => PlayerPrefs.SetInt("curr_invIDGloves", 4)));
        StandIn.Frames(2);
        var cm = Find<CharacterManager>();
        // Only the first three visible characters get render textures rt0–rt2; the fourth image
        // has none, and its model stays inactive.
        Assert.Equal(new[] { "rt0", "rt1", "rt2" }, cm.rawImages.Take(3).Select(r => r.texture.name));
        Assert.Null(cm.rawImages[3].texture);
        Assert.True(cm.Characters[0].mesh_model.activeSelf);
        Assert.False(cm.Characters[3].mesh_model.activeSelf);
        // At rank 0, the equip buttons for the other characters are locked. rangsImages[1] shows
        // the "rank2" requirement.
        Assert.False(cm.equip_buttons[1].interactable);
        Assert.False(cm.equip_buttons[2].interactable);
        Assert.Equal(cm.Parametrs[2].color, cm.lightingUIs[1].color);
        Assert.Equal("rank2", cm.rangsImages[1].sprite.name);

        PlayerPrefs.SetInt("rank", 45);
        StandIn.Frame();
        // After rank 45 is reached, switching saves character 1, records a "Characters" event, and
        // makes button 0 usable while button 1, for the selected character, is not.
        cm.SwitchCharacter(1);
        Assert.Equal(1, PlayerPrefs.GetInt("SelectedCharacterId"));
        Assert.Equal(cm.Parametrs[0].color, cm.lightingUIs[1].color);
        Assert.True(cm.equip_buttons[0].interactable);
        Assert.False(cm.equip_buttons[1].interactable);
        Assert.Equal("Characters", AppMetrica.Instance.events.Last().name);

        // Scrolling the list hands rt1 on to the fourth image and turns off character 0's model.
        // Scrolling further also keeps character 3's model off.
        cm.controllerRect2.anchoredPosition = new Vector2(-420, 0);
        StandIn.Frame();
        Assert.Equal("rt1", cm.rawImages[3].texture.name);
        Assert.False(cm.Characters[0].mesh_model.activeSelf);
        cm.controllerRect2.anchoredPosition = new Vector2(-1000, 0);
        StandIn.Frame();
        Assert.False(cm.Characters[3].mesh_model.activeSelf);

        // Refreshing the character graphics applies the equipped gloves 4 texture to each model's
        // gloves mesh.
        cm.UpdateCharactersGrafics();
        Assert.Equal("tex_Harmony", cm.Characters[2].glovesmesh.materials[1].mainTexture.name);
    }
}
