// Tests of the other parts: asset swapping, mini games, puzzle, windy sprites, Animated, native ads, pointer.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets;
using Assets.Code;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.MiniGames;
using Assets.Code.Screens;
using Assets.modules.code_events.Events;
using Assets.modules.module_sounds;
using Assets.modules.puzzle;
using Code.AssetSwappers;
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.dispose;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Game.Tests.MenuTests;
using LP = Assets.Code.WorldBindingLevelPart;
using Btn = Assets.Code.MiniGames.MiniGamesCfg.MiniGamesButtonType;

namespace Game.Tests {
  public class OtherPartsTests {
    /// <summary>
    /// Each test starts from an empty scene; the helpers below add objects to it.
    /// </summary>
    public OtherPartsTests() => Scene.reset();

    /// <summary>
    /// Builds one asset-swap entry: `_type` is the key the swappers look up and `_array` holds its
    /// assets. With no elements it makes an empty entry, like the "none" types below.
    /// </summary>
    static A arr<A, E>(string type, params E[] e) where A : new() => new A().set("_type", type).set("_array", e);

    /// <summary>
    /// The object stays inactive while the component and its `_type` are added, because Unity
    /// defers Awake until activation. The swapper therefore reads its type on the SetActive(true)
    /// below.
    /// </summary>
    static T swap<T>(string type) where T : SwapBase {
      var g = new GameObject(type);
      g.SetActive(false);
      var s = g.AddComponent<T>().set("_type", type);
      g.SetActive(true);
      return s;
    }

    /// <summary>
    /// Level part with the types "tree" (sprite), "rock" (prefab at scale 2), "ground" (terrain
    /// material) and "boom" (sound). It also has empty "none" entries for sprites and prefabs.
    /// </summary>
    static (Sprite, GameObject, Ferr2DT_TerrainMaterial, AudioClip) level() {
      var lp = Scene.add<LP>("part");
      Scene.add<Level>("level").set("_worldBindingLp", lp);
      var (tree, rock, mat) = (sprite(), Host.prefab("rock"), ScriptableObject.CreateInstance<Ferr2DT_TerrainMaterial>());
      // One second of mono sound: 44100 samples at 44100 Hz.
      var clip = AudioClip.Create("boom", 44100, 1, 44100, false);
      lp.set("_assetSwapSprites", new[] { arr<LP.SpriteArray, Sprite>("tree", tree), arr<LP.SpriteArray, Sprite>("none") })
        .set("_assetSwapPrefabsWithScale", new[] { arr<LP.PrefabAndScaleArray, LP.PrefabAndScale>("rock",
          new LP.PrefabAndScale().set("_prefab", rock).set("_scale", new Vector3(2, 2, 2))), arr<LP.PrefabAndScaleArray, LP.PrefabAndScale>("none") })
        .set("_assetSwapFerrMat", new[] { arr<LP.Ferr2DMatArray, Ferr2DT_TerrainMaterial>("ground", mat) })
        .set("_assetSwapSoundInfo", new[] { arr<LP.SoundInfoArray, SoundInfo>("boom", new SoundInfo().set("_clip", clip)) });
      return (tree, rock, mat, clip);
    }

    [Fact]
    public void swappers_take_their_type_from_the_level_part_on_awake() {
      var (tree, rock, mat, clip) = level();
      Assert.Same(tree, swap<SpriteSwap>("tree").GetComponent<SpriteRenderer>().sprite);
      // A sprite swapper whose type names a prefab hides its own renderer and puts the prefab
      // under it as a child. Instantiate adds a suffix to the name, so only the first four letters
      // are compared.
      var asSprite = swap<SpriteSwap>("rock");
      Assert.False(asSprite.GetComponent<SpriteRenderer>().enabled);
      Assert.Equal("rock", asSprite.transform.GetChild(0).name.Substring(0, 4));
      var prefab = swap<PrefabSwap>("rock").transform.GetChild(0);
      // The child sits at the local origin and takes the scale stored with the prefab in the level
      // part.
      Assert.Equal((Vector3.zero, new Vector3(2, 2, 2)), (prefab.localPosition, prefab.localScale));
      Assert.Same(mat, swap<FerrMatSwap>("ground").GetComponent<Ferr2DT_PathTerrain>().TerrainMaterial);
      var sound = swap<SoundOnTriggerSwapped>("boom");
      var body = Scene.add<Collider2D>("body");
      // The body is still on its default layer here, so this enter plays nothing.
      sound.OnTriggerEnter2D(body);
      body.gameObject.layer = (int) unity_setting_handles.Layers.Body;
      sound.OnTriggerEnter2D(body);
      sound.OnTriggerEnter2D(body);
      // Two enters on the Body layer still leave exactly one AudioSource with the clip.
      Assert.Single(UnityEngine.Object.FindObjectsOfType<AudioSource>(), a => a.clip == clip);
    }

    [Fact]
    public void missing_or_empty_swap_type_is_reported() {
      level();
      // "tree" exists only among the sprites, so the prefab swapper does not find it.
      Assert.Contains("[PrefabSwap] Type \"tree\" does not exist in current Level Part", errors(() => swap<PrefabSwap>("tree")));
      Assert.Contains("[PrefabSwap] Type \"none\" is empty", errors(() => swap<PrefabSwap>("none")));
      SpriteSwap s = null;
      // The sprite swapper reports an unknown type as empty, unlike the prefab and material
      // swappers, and leaves the sprite null.
      Assert.Contains("[SpriteSwap] Type \"bush\" is empty", errors(() => s = swap<SpriteSwap>("bush")));
      Assert.Null(s.GetComponent<SpriteRenderer>().sprite);
      Assert.Contains("[FerrMatSwap] Type \"mud\" does not exist", errors(() => swap<FerrMatSwap>("mud")));
    }

    [Fact]
    public void mini_game_parts_fire_events_toggle_and_place_buttons() {
      // Counters: 0 match, 1 mismatch, 2 matched into slot, 3 drag started, 4 returned to start.
      var fired = new int[5];
      CodeEvent c(int i) => Scene.ev(() => fired[i]++);
      // Two events are on `_onMatch`, so one match counts 2.
      var card = Scene.add<MemoryCard>().set("_onMatch", new[] { c(0), c(0) }).set("_onMismatch", new[] { c(1) });
      card.onMatch(); card.onMismatch();
      var hole = Scene.add<Hole>().set("_onShapeMatchedIntoSlot", new[] { c(2) });
      var shape = Scene.add<Shape>().set("_onShapeDragStarted", new[] { c(3) }).set("_onShapeReturnedToStartPosition", new[] { c(4) });
      // The hole has no mismatch events set; the mismatch call must still run and count nothing.
      hole.onShapeMatchedIntoSlot(); hole.onShapeMismatchedIntoSlot(); shape.onShapeDragStarted(); shape.onShapeReturnedToStartPosition();
      Assert.Equal(new[] { 2, 1, 1, 1, 1 }, fired);
      hole.transform.position = new Vector3(3, 4, 0);
      var hs = new HoleAndShape(shape, hole);
      // The hole is at (3,4). The first point is 0.5 away, within 1.
      Assert.True(hs.isNear(new Vector3(3, 4.5f, 0), 1));
      // The origin is exactly 5 from the hole, so a distance equal to the limit is not near.
      Assert.False(hs.isNear(Vector3.zero, 5));

      var t = Scene.add<TwoStateToggleable>();
      DG.Tweening.DOTweenAnimation anim(Vector3 to) {
        var a = t.gameObject.AddComponent<DG.Tweening.DOTweenAnimation>();
        // With autoPlay off, the tweens only run when playForward or rollBack starts them.
        a.autoPlay = false; a.animationType = DG.Tweening.DOTweenAnimation.AnimationType.Scale; a.endValueV3 = to; a.duration = 0.5f;
        return a;
      }
      t.set("_transitionForward", anim(new Vector3(2, 2, 2))).set("_transitionBackwards", anim(Vector3.one));
      var clicks = 0;
      t.click.subscribe(NoOpDisposableTracker.instance, _ => clicks++);
      // The click stream counts this click once; playForward and rollBack below add no clicks.
      t.OnPointerClick(new PointerEventData());
      t.playForward();
      Assert.Equal(TwoStateToggleable.State.Animating, t.state);
      // 40 frames are enough for the 0.5 s tween to end.
      Host.steps(40);
      Assert.Equal((TwoStateToggleable.State.B, new Vector3(2, 2, 2)), (t.state, t.transform.localScale));
      t.rollBack();
      Host.steps(40);
      Assert.Equal((TwoStateToggleable.State.A, Vector3.one, 1), (t.state, t.transform.localScale, clicks));

      // One row per predicate, one digit per Btn value in declaration order. For example, "10100"
      // means only the first and third values show the small start-screen button.
      Assert.Equal("10100 01010 00111", string.Join(" ", new Func<Btn, bool>[] {
        b => b.showStartScreenSmallButton(), b => b.showStartScreenLargeButton(), b => b.showInWorldSelect()
      }.Select(f => string.Concat(Enum.GetValues<Btn>().Select(b => f(b) ? "1" : "0")))));
      var select = Scene.add<MiniGameSelectButton>();
      select.set("_button", kid<UIClickForwarder>(select, "button"));
      var selected = 0;
      select.onClick.subscribe(NoOpDisposableTracker.instance, _ => selected++);
      click(select.get<UIClickForwarder>("_button"));
      Assert.Equal(1, selected);
    }

    [Fact]
    public void puzzle_part_dragged_into_its_slot_is_slotted_elsewhere_goes_back() {
      var zone = (RectTransform) new GameObject("zone", typeof(RectTransform)).transform;
      var log = new List<string>();
      // Part n belongs at grid point (n,0). The 2 passed to Init is the sorting order a part gets
      // while dragged.
      DraggablePuzzlePart.Init part(int n) {
        var p = rt(zone, "part" + n).gameObject.AddComponent<DraggablePuzzlePart>();
        p.set("_glowCanvas", kid<Canvas>(p, "glow")).set("_renderer", p.gameObject.AddComponent<MeshRenderer>());
        var init = new DraggablePuzzlePart.Init(p, new Point2D(n, 0), new Mesh(), new Vector2(5, 5), zone, 2,
          () => log.Add("slotted" + n), () => log.Add("drag" + n), () => log.Add("back" + n));
        init.setSortingOrder(7);
        return init;
      }
      PointerEventData at(float x, float y, PointerEventData.InputButton b = PointerEventData.InputButton.Left) =>
        new PointerEventData { button = b, position = new Vector2(x, y) };
      var (a, b) = (part(1), part(2));
      // The glow is drawn one order below the part: 7 and 6.
      Assert.Equal((7, 6), (a.backing.renderer.sortingOrder, a.glow.sortingOrder));
      // A right-button drag starts nothing: no callback and no change.
      a.backing.OnBeginDrag(at(0, 0, PointerEventData.InputButton.Right));
      Assert.Empty(log);
      a.backing.OnBeginDrag(at(0, 0));
      Assert.Equal((2, false), (a.backing.renderer.sortingOrder, a.glow.enabled));
      // Dropped at (55.5, 5.5), part 1 is slotted. It drops to sorting order 1 and its click
      // receiver is turned off.
      a.backing.OnDrag(at(55.5f, 5.5f));
      a.backing.OnEndDrag(at(55.5f, 5.5f));
      Assert.Equal((1, false), (a.backing.renderer.sortingOrder, a.invisibleUiClickEventsReceiver.enabled));
      // Part 2 is dropped away from its slot. It goes back, gets order 7 again, and its glow and
      // click receiver come back on.
      b.backing.OnBeginDrag(at(0, 0));
      b.backing.OnDrag(at(70, 20));
      b.backing.OnEndDrag(at(70, 20));
      Assert.Equal((7, true, true), (b.backing.renderer.sortingOrder, b.glow.enabled, b.invisibleUiClickEventsReceiver.enabled));
      Assert.Equal(new[] { "drag1", "slotted1", "drag2", "back2" }, log);

      // The game's puzzle: its parts start at random places of the 2x2 zone, the same for the same seed.
      Vector3[] layout() {
        // Each build starts from a fresh scene, so two builds can be compared.
        Scene.reset();
        return DemoScene.build().get<RectTransform>("puzzleZone").GetComponentsInChildren<DraggablePuzzlePart>().Select(p => p.transform.localPosition).ToArray();
      }
      var first = layout();
      Assert.Equal(first, layout());
      // All four parts lie at different places inside 0..2 on both axes.
      Assert.Equal(4, first.Distinct().Count(p => p.x >= 0 && p.x <= 2 && p.y >= 0 && p.y <= 2));
    }

    [Fact]
    public void windy_sprites_get_cached_wind_meshes_and_the_manager_sets_the_shader() {
      // The pivot is at the bottom centre.
      var spr = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0));
      Mesh windy(WindySprite.Type type) {
        var g = new GameObject("windy");
        g.SetActive(false);
        // The object is kept inactive while the fields are set, so the component's Awake sees
        // them. The shift is 7.
        g.AddComponent<WindySprite>().set("_sprite", spr).set("_type", type).set("_shift", (byte) 7);
        g.SetActive(true);
        Host.step();
        Assert.Same(WindySpriteHelper.getDefaultMaterial(), g.GetComponent<MeshRenderer>().sharedMaterial);
        return g.GetComponent<MeshFilter>().mesh;
      }
      var linear = windy(WindySprite.Type.LINEAR);
      // Same sprite, type and shift give back the very same Mesh instance.
      Assert.Same(linear, windy(WindySprite.Type.LINEAR));
      var c = linear.colors32;
      Assert.Equal(spr.vertices.Length, linear.vertices.Length);
      // The first vertex has no red or green, and blue carries the shift 7.
      Assert.Equal(((byte) 0, (byte) 0, (byte) 7), (c[0].r, c[0].g, c[0].b));
      Assert.True(c[1].r >= 254 && c[1].g == 0 && c[2].r >= 254 && c[2].g >= 254 && c[3].r == 0);
      var circ = windy(WindySprite.Type.CIRCULAR).colors32;
      Assert.Equal((114, 0, 114, 113), (circ[0].r, circ[0].g, circ[3].r, circ[3].g));
      Assert.True(circ[1].r >= 254 && circ[2].r >= 254);
      var m = Scene.add<WindySpriteManager>();
      // After one step the manager copies its values into the shared default material. `_sideWave`
      // is not set here and reads 1.
      m.speed = 5; m.amplitude = 2; m.windDirection = Vector3.up;
      Host.step();
      var mat = WindySpriteHelper.getDefaultMaterial();
      Assert.Same(m, WindySpriteManager.instance);
      Assert.Equal((5f, 2f, 1f, (Vector4) Vector3.up), (mat.GetFloat("_speed"), mat.GetFloat("_amplitude"), mat.GetFloat("_sideWave"), mat.GetVector("_windDirection")));
    }

    [Fact]
    public void animated_flips_uv_frames_on_a_shared_material_copy() {
      var shared = new Material(Shader.Find("Sprites/Default")) { name = "water" };
      var rs = Enumerable.Range(0, 2).Select(i => {
        var r = Scene.add<MeshRenderer>("anim" + i);
        r.sharedMaterial = shared;
        r.gameObject.AddComponent<Animated>();
        return r;
      }).ToArray();
      var lava = Scene.add<MeshRenderer>("lava");
      lava.sharedMaterial = new Material(shared) { name = "lava" };
      lava.gameObject.AddComponent<Animated>();
      // After the first frame, both renderers of "water" share one copy of it. The source material
      // is left untouched (checked at the end).
      Host.step(1 / 30f);
      var copy = rs[0].sharedMaterial;
      Assert.Equal(("water (Copy)", copy), (copy.name, rs[1].sharedMaterial));
      // A scale of 0.25 shows a quarter of the texture on each axis; the offset chooses which
      // quarter.
      Assert.Equal((new Vector2(0.25f, 0.75f), new Vector2(0.25f, 0.25f)), (copy.mainTextureOffset, copy.mainTextureScale));
      Host.step(0.2f);
      // 0.2 s later the offset has moved to another frame.
      Assert.Equal(new Vector2(0.75f, 0.5f), copy.mainTextureOffset);
      // Another source material animates in the same frames.
      Assert.Equal(new Vector2(0.75f, 0.5f), lava.sharedMaterial.mainTextureOffset);
      Assert.Equal(Vector2.zero, shared.mainTextureOffset);
    }

    [Fact]
    public void native_ad_replaces_texture_when_play_screen_starts_or_disables_itself() {
      var old = sprite(10);
      SpriteRenderer ad() {
        var g = new GameObject("ad");
        g.SetActive(false);
        var r = g.AddComponent<SpriteRenderer>();
        r.sprite = old;
        g.AddComponent<GreedyGameCoin>().set("spriteToReplace", r);
        g.SetActive(true);
        return r;
      }
      var tex = new Texture2D(20, 20);
      // One replacement texture is available.
      GreedyGameCoin.textures = ImmutableList.Create(tex);
      var (r, gone) = (ad(), ad());
      // This ad is destroyed before the play screen starts, so its sprite is never replaced.
      UnityEngine.Object.Destroy(gone.gameObject); Host.step();
      Assert.Same(old, r.sprite);
      // Starting the play screen swaps the texture of every live ad.
      var play = new PlayScreen.Init(Scene.add<PlayScreen>());
      Assert.Equal((tex, old), (r.sprite.texture, gone.sprite));
      // The new sprite is built from a 20x20 texture, yet it keeps the old sprite's world size.
      Assert.Equal(old.bounds.size, r.sprite.bounds.size);
      // With no textures left, disposing the play screen deactivates the ad and leaves its sprite
      // as it was.
      GreedyGameCoin.textures = ImmutableList<Texture2D>.Empty;
      var none = ad();
      play.Dispose();
      Assert.False(none.gameObject.activeSelf);
      Assert.Same(old, none.sprite);

      var promo = Scene.add<GreedyGameEnableGameObjectOnActivePromotion>();
      // An enabled promotion registers itself in `instances.active`; deactivating it removes it.
      Assert.Contains(promo, GreedyGameEnableGameObjectOnActivePromotion.instances.active);
      promo.setActive(false);
      Assert.DoesNotContain(promo, GreedyGameEnableGameObjectOnActivePromotion.instances.active);
    }

    [Fact]
    public void direction_pointer_sets_alpha_of_every_renderer() {
      var p = Scene.add<DirectionPointerBinding>();
      var rs = new[] { new Color(1, 0, 0, 1), new Color(0, 1, 0, 1) }.Select(c => {
        var r = kid<SpriteRenderer>(p, "r");
        r.sharedMaterial = new Material(Shader.Find("Sprites/Default")) { color = c };
        return r;
      }).ToArray();
      // setAlpha changes only alpha and keeps each renderer's own red, green and blue.
      p.set("pointerRenderers", rs.Cast<Renderer>().ToArray()).setAlpha(0.25f);
      // Reading Renderer.material gives the renderer's own material instance, which holds the
      // changed colour.
      Assert.Equal(new[] { new Color(1, 0, 0, 0.25f), new Color(0, 1, 0, 0.25f) }, rs.Select(r => r.material.color));
    }
  }
}
