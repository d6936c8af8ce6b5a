// Issue 3: the framework's jobs (touch, opacity, sprites, bitmap fonts, textures, sounds) through the real classes,
// with input from the engine stand-in's touches.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cyotek.Drawing.BitmapFont;
using RalteNex;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the framework's touch buttons, opacity, sprites, cropping, bitmap fonts, textures and
/// sounds through scenes made by Build and frames run by EngineHost. Touch turns world points into
/// screen points with the main camera, presses, runs frames, releases and runs again, so buttons
/// see a full touch. Most tests then read the resulting mesh vertices, colours or UVs, or the
/// manager state.
/// </summary>
public class FrameworkTests : GameTest
{
	class Receiver : MonoBehaviour
	{
		public List<string> taps = new List<string>();
		/// <summary>
		/// These handlers are reached by the SendMessageOnTap messages, whose method names follow
		/// the button names Play and Ok.
		/// </summary>
		void OnButtonPlayTap(PPButtonBase button) { taps.Add(button.name); }
		void OnButtonOkTap(PPButtonBase button) { taps.Add(button.name); }
	}

	/// <summary>A touch that starts at one world point and ends at another, through the engine's input.</summary>
	static void Touch(float x, float y, float toX, float toY)
	{
		var cam = Camera.main;
		// Frames run between the press and the release so the framework sees the touch start
		// before it ends.
		EngineHost.TouchDown(cam.WorldToScreenPoint(new Vector3(x, y, 0f)));
		EngineHost.Run(2);
		EngineHost.TouchUp(cam.WorldToScreenPoint(new Vector3(toX, toY, 0f)));
		EngineHost.Run(3);
	}

	static void Tap(float x, float y)
	{
		Touch(x, y, x, y);
	}

	static Mesh MeshOf(Component c)
	{
		return c.GetComponent<MeshFilter>().sharedMesh;
	}

	[Fact]
	public void ButtonsTapWhenATouchStartsAndEndsInsideUnlessALayerAboveTakesIt()
	{
		Build.MainCamera();
		var panel = Build.Obj("Panel").AddComponent<Receiver>();
		// SendMessageOnTap also sends the tap to Receiver on the panel, so both lists below record
		// it.
		var play = Build.SpriteButton("Play", panel.transform, -200f, 0f, init: b => b.SendMessageOnTap = true);
		// Ok holds its touch exclusively
		var ok = Build.Button("Ok", panel.transform, 200f, 0f, init: b => b.SendMessageOnTap = b.exclusiveTouch = true);
		var tapped = new List<string>();
		play.Tap = ok.Tap = b => tapped.Add(b.name);
		Tap(-200f, 0f);
		Tap(200f, 0f);
		// Nothing sits at the centre, and the next touch ends 100 units above Play, so neither
		// adds a tap.
		Tap(0f, 0f);
		Touch(-200f, 0f, -200f, 100f);
		Assert.Equal(new[] { "Play", "Ok" }, tapped);
		Assert.Equal(new[] { "Play", "Ok" }, panel.taps);

		// The full-screen layer takes touches, so only its own Close button answers: the Play
		// point now taps Close, and Ok gets nothing.
		var popup = Build.Add<TouchLayerArea>("Popup", null, a => a.FullScreen = true);
		Build.Button("Close", popup.transform, -200f, 0f).Tap = play.Tap;
		Tap(-200f, 0f);
		Tap(200f, 0f);
		Assert.Equal(new[] { "Play", "Ok", "Close" }, tapped);
		NoErrors();
	}

	[Fact]
	public void OpacityOfAControllerReachesSpritesLabelsAndButtonsBelowIt()
	{
		Build.MainCamera();
		var screen = Build.Opacity("Screen", null);
		var panel = Build.Opacity("Panel", screen.transform, 0.5f, screen);
		var sprite = Build.Sprite("Icon", panel.transform, opacity: panel);
		var label = Build.Label("Title", panel.transform, "Hi", panel);
		var button = Build.SpriteButton("Play", panel.transform, 0f, -200f, opacity: panel);
		var taps = 0;
		button.Tap = b => taps++;
		EngineHost.Run(2);
		screen.opacity = 0.5f;
		// The opacities multiply, 0.5 × 0.5 = 0.25, and 255 × 0.25 = 63.75, which rounds to an
		// alpha of 64.
		Assert.Equal(64, MeshOf(sprite).colors32[0].a);
		Assert.Equal(64, MeshOf(label).colors32[0].a);
		Assert.Equal(64, MeshOf(button).colors32[0].a);
		Tap(0f, -200f);
		// A button that is only faded still taps.
		Assert.Equal(1, taps);

		screen.opacity = 0f;
		// At opacity 0 the renderers are switched off, and the button then ignores taps.
		Assert.False(sprite.GetComponent<MeshRenderer>().enabled);
		Assert.False(label.GetComponent<MeshRenderer>().enabled);
		Tap(0f, -200f);
		Assert.Equal(1, taps);
		NoErrors();
	}

	[Fact]
	public void SpritePlaysAnAnimationByItsTimeControllerAndRaisesItsEvents()
	{
		var bundle = Build.Bundle("Hero", ("walk", 4, 10f));
		// Frame 2 of the 4-frame walk raises "step".
		bundle.animations[0].events = new[] { new PPSpriteBundle.Event { frame = 2, name = "step" } };
		var sprite = Build.Sprite("Hero", null, "idle", bundle: bundle);
		var time = TimeManager.current.GetController((int)TimeGroupEnum.Game);
		sprite.time = time;
		EngineHost.Run(1);
		var events = new List<string>();
		Assert.True(sprite.Play("walk"));
		sprite.Event("step", (e, s) => events.Add(e));
		sprite.Event("@finished", (e, s) => events.Add(e));
		EngineHost.Run(3);
		time.localIsPaused = true;
		// While the controller is paused, no frame advances, so neither event fires however many
		// frames run.
		EngineHost.Run(30);
		Assert.Empty(events);
		time.localIsPaused = false;
		time.localTimeScale = 2f;
		EngineHost.Run(2);
		Assert.Equal(new[] { "step" }, events);
		// 4 frames at 10 fps end 0.4 s in; at scale 1 these 5 frames would not reach it.
		EngineHost.Run(5);
		Assert.Equal(new[] { "step", "@finished" }, events);
		Assert.True(sprite.GetCookie().isFinished);
	}

	[Fact]
	public void CroppedSpriteCutsItsQuadAndTextureAlike()
	{
		var sprite = Build.Sprite<PPCroppedSprite>("Bar", null, "bar", bundle: Build.Bundle("Bars", ("bar", 1, 0f)));
		EngineHost.Run(1);
		sprite.crop.right = 16;
		sprite.crop.bottom = 8;
		sprite.UpdateCrop();
		var mesh = MeshOf(sprite);
		// The 64-unit quad spans -32 to 32. Cropping 16 from the right ends it at 16, and cropping
		// 8 from the bottom starts it at -24.
		Assert.Equal(new[] { -32f, 16f }, new[] { mesh.vertices.Min(v => v.x), mesh.vertices.Max(v => v.x) });
		Assert.Equal(new[] { -24f, 32f }, new[] { mesh.vertices.Min(v => v.y), mesh.vertices.Max(v => v.y) });
		// The UVs follow the same cut: (64 - 16) / 64 = 0.75 on the right and 8 / 64 = 0.125 at
		// the bottom.
		Assert.Equal(new[] { 0.75f, 0.125f }, new[] { mesh.uv.Max(u => u.x), mesh.uv.Min(u => u.y) });
		// Cropping leaves the sprite's width at 64.
		Assert.Equal(64f, sprite.width);
	}

	const string FontText = "info face=\"Test Face\" size=32 padding=1,2,3,4\n" +
		"common lineHeight=40 base=30 scaleW=256 scaleH=128 pages=2\n" +
		"page id=0 file=\"a_0.png\"\npage id=1 file=\"a_1.png\"\nchars count=2\n" +
		"char id=65 x=10 y=20 width=20 height=30 xoffset=1 yoffset=2 xadvance=22 page=0 chnl=15\n" +
		"char id=86 x=40 y=20 width=18 height=30 xoffset=0 yoffset=2 xadvance=20 page=1 chnl=15\n" +
		"kernings count=1\nkerning first=65 second=86 amount=-3\n";

	const string FontXml = "<?xml version=\"1.0\"?>\n<font>\n <info face=\"Test Face\" size=\"32\" padding=\"1,2,3,4\"/>\n" +
		" <common lineHeight=\"40\" base=\"30\" scaleW=\"256\" scaleH=\"128\" pages=\"2\"/>\n" +
		" <pages><page id=\"0\" file=\"a_0.png\"/><page id=\"1\" file=\"a_1.png\"/></pages>\n <chars count=\"2\">\n" +
		"  <char id=\"65\" x=\"10\" y=\"20\" width=\"20\" height=\"30\" xoffset=\"1\" yoffset=\"2\" xadvance=\"22\" page=\"0\" chnl=\"15\"/>\n" +
		"  <char id=\"86\" x=\"40\" y=\"20\" width=\"18\" height=\"30\" xoffset=\"0\" yoffset=\"2\" xadvance=\"20\" page=\"1\" chnl=\"15\"/>\n" +
		" </chars>\n <kernings count=\"1\"><kerning first=\"65\" second=\"86\" amount=\"-3\"/></kernings>\n</font>\n";

	[Fact]
	public void BitmapFontLoadsFromTextAndXmlAndALabelLaysTextOutWithIt()
	{
		foreach (var source in new[] { FontText, FontXml })
		{
			// Each advance gets 2 extra units and then everything is scaled by 0.5: A's advance
			// becomes (22 + 2) × 0.5 = 12. Its 20 × 30 size becomes 10 × 15, its offset (1, 2)
			// becomes (0.5, 1), and kerning -3 becomes -1.5, while Bounds stays in texture pixels.
			var font = BitmapFontLoader.LoadFontFromText(source, 2f, 0.5f);
			var a = font.Characters['A'];
			Assert.Equal(12f, a.XAdvance);
			Assert.Equal(new Vector2(10f, 15f), new Vector2(a.Width, a.Height));
			Assert.Equal(new Vector2(0.5f, 1f), a.Offset);
			Assert.Equal(new IntRect(10, 20, 20, 30), a.Bounds);
			Assert.Equal(1, font.Characters['V'].TexturePage);
			Assert.Equal(-1.5f, font.GetKerning('A', 'V'));
			Assert.Equal(0f, font.GetKerning('V', 'A'));
			Assert.Equal(new[] { "a_0.png", "a_1.png" }, font.Pages.Select(p => p.FileName));
			// Line height scales from 40 to 20, but the font size stays 32.
			Assert.Equal(new[] { 20f, 32f }, new[] { font.LineHeight, font.FontSize });
			Assert.Equal(new Vector2(256f, 128f), font.TextureSize);
		}

		var asset = ScriptableObject.CreateInstance<PPBitmapFont>();
		asset.fontData = new[] { new PPBitmapFontData { data = new TextAsset(FontText), xExtraSpace = 2f, textures = new Texture[] { new Texture2D(256, 128), new Texture2D(256, 128) } } };
		var label = Build.Add<PPTextLabel>("Label", null, l =>
		{
			l.font = asset;
			l.startText = "AV\nA";
		});
		EngineHost.Run(1);
		var v = MeshOf(label).vertices;
		// 3 drawn characters with 4 vertices each; the line break adds none.
		Assert.Equal(12, v.Length);
		// centred: "AV" is 43 wide (advances 22 + 2 and 20 + 2 extra, kerning -3), so A from -21.5 + 1 (its offset), V from
		// -21.5 + 24 - 3, each rounded; the second line 40 lower.
		Assert.Equal(new[] { -20f, 0f, 0f, 18f }, new[] { v.Take(4).Min(p => p.x), v.Take(4).Max(p => p.x), v.Skip(4).Take(4).Min(p => p.x), v.Skip(4).Take(4).Max(p => p.x) });
		// A's top is at -2 from its yoffset of 2, and the second line's A is 40 lower at -42.
		Assert.Equal(new[] { -2f, -42f }, new[] { v.Take(4).Max(p => p.y), v.Skip(8).Max(p => p.y) });
		NoErrors();
	}

	[Fact]
	public void TextureManagerLoadsAndUnloadsTexturesByBatchAndMaterialsCountReferences()
	{
		var manager = PPTextureManager.current;
		var map = Build.Texture("Textures/Map");
		var first = map.AcquireMaterial();
		var second = map.AcquireMaterial();
		// Materials for one texture are shared and counted, so the first Release leaves the
		// material alive for the second holder.
		Assert.Same(first, second);
		Assert.Equal("Textures/Map", first.material.mainTexture.name);
		first.Release();
		Assert.NotNull(second.material);
		// Menu is requested in the new batch. Unloading then frees the unreferenced Map of the
		// earlier batch while Menu stays requested.
		manager.IncrementBatch();
		Build.Texture("Textures/Menu");
		manager.RequestTexture("Textures/Menu", PPTextureStorage.Resource, null);
		manager.ReleaseTexture("Textures/Menu", false, null);
		second.Release();
		Assert.Null(second.material);
		Assert.True(manager.IsRequested("Textures/Map"));
		manager.UnloadUnusedTextures();
		Assert.False(manager.IsRequested("Textures/Map"));
		Assert.True(manager.IsRequested("Textures/Menu"));
		// After the unload, Map gets a new material.
		Assert.NotSame(first, map.AcquireMaterial());

		// A streaming texture whose file is missing fails, and the loader goes on with the next.
		object missing;
		manager.RequestTexture("Textures/Missing", PPTextureStorage.StreamingAsset, null, out missing);
		EngineHost.Run(3);
		// The missing file ends in the Error state within the frames run.
		Assert.Equal(PPTextureState.Error, manager.GetTextureState(missing));

		// A downloaded texture is loading until the manager's loader has put it in place.
		var file = Path.Combine(DataFolder, "banner.png");
		// The file goes in the test's data folder, so Dispose deletes it.
		File.WriteAllBytes(file, new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 8, 0, 0, 0, 4 });
		object handle;
		// The texture comes back at once while its data is still loading. The handle lets the
		// state be read, and the width is checked only after the frames have run.
		var texture = manager.RequestTexture(new Uri(file).AbsoluteUri, PPTextureStorage.WWW, null, out handle);
		Assert.True(manager.isLoading);
		Assert.Equal(PPTextureState.Loading, manager.GetTextureState(handle));
		EngineHost.Run(3);
		Assert.False(manager.isLoading);
		Assert.Equal(PPTextureState.Loaded, manager.GetTextureState(handle));
		Assert.Equal(8, texture.width);
		NoErrors();
	}

	[Fact]
	public void SoundManagerSharesSoundsByAliasAndPlaysMusic()
	{
		var sounds = PPSoundManager.current;
		var click = sounds.RequestSound("Sounds/Click");
		var again = new PPAudioClipAlias { alias = "Sounds/Click" }.RequestSound();
		// Requests by name and by alias share one counted sound. Both releases are needed before a
		// new request gets a new object.
		Assert.Same(click, again);
		Assert.Equal("Sounds/Click", click.clip.name);
		sounds.ReleaseSound(again);
		sounds.ReleaseSound(click);
		Assert.NotSame(click, sounds.RequestSound("Sounds/Click"));

		// The first AudioSource on the manager is the one that plays music.
		var music = sounds.GetComponents<AudioSource>()[0];
		sounds.PlayMusic("Music/Title", true);
		Assert.True(music.loop);
		Assert.Equal("Music/Title", music.clip.name);
		sounds.musicVolume = 0.25f;
		Assert.Equal(0.25f, music.volume);
	}
}
