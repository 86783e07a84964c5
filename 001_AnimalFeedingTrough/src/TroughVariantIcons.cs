/*
 * Builds and caches one build-menu icon sprite per trough variant. Create first checks a static
 * cache and then uses an embedded icon from TroughModelV3 for each named variant. Any other value
 * is rendered live from the asset bundle model, and if that returns null or throws, a stretched
 * copy of the standard icon is used instead. Rendering stages the model on layer 31 under an
 * orthographic camera and a directional light limited to that layer. It captures the scene twice,
 * once whole and once with only dark detail parts, and recolors the whole capture onto a brown
 * ramp except where the detail capture has coverage. Temporary objects are destroyed before the
 * sprite is returned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace AnimalFeedingTrough;

internal static class TroughVariantIcons
{
    /// <summary>
    /// Entries whose sprite has been destroyed fail the truthiness check in Create and are rebuilt.
    /// </summary>
    private static readonly Dictionary<TroughVariant, Sprite> Icons = new Dictionary<TroughVariant, Sprite>();

    internal static Sprite Create(TroughVariant variant)
    {
        if (Icons.TryGetValue(variant, out Sprite cached) && cached)
        {
            return cached;
        }

        // Known variants use their embedded icons.
        if (variant == TroughVariant.Standard)
        {
            return Icons[variant] = TroughModelV3.CreateIcon();
        }

        if (variant == TroughVariant.Compact)
        {
            return Icons[variant] = TroughModelV3.CreateIcon("AnimalFeedingTroughV3.IconCompact", "Compact Feeding Trough build icon");
        }

        if (variant == TroughVariant.Small)
        {
            return Icons[variant] = TroughModelV3.CreateIcon("AnimalFeedingTroughV3.IconSmall", "Small Animal Feeding Trough build icon");
        }

        if (variant == TroughVariant.Curved)
        {
            return Icons[variant] = TroughModelV3.CreateIcon("AnimalFeedingTroughV3.IconCurved", "Curved Feeding Trough build icon");
        }

        if (variant == TroughVariant.CurvedCompact)
        {
            return Icons[variant] = TroughModelV3.CreateIcon("AnimalFeedingTroughV3.IconCurvedCompact", "Compact Curved Feeding Trough build icon");
        }

        if (variant == TroughVariant.CurvedTiny)
        {
            return Icons[variant] = TroughModelV3.CreateIcon("AnimalFeedingTroughV3.IconCurvedTiny", "Tiny Curved Feeding Trough build icon");
        }

        if (variant == TroughVariant.Corner)
        {
            return Icons[variant] = TroughModelV3.CreateIcon("AnimalFeedingTroughV3.IconCorner", "Corner Feeding Trough build icon");
        }

        if (variant == TroughVariant.CornerCompact)
        {
            return Icons[variant] = TroughModelV3.CreateIcon("AnimalFeedingTroughV3.IconCornerCompact", "Compact Corner Feeding Trough build icon");
        }

        if (variant == TroughVariant.CornerTiny)
        {
            return Icons[variant] = TroughModelV3.CreateIcon("AnimalFeedingTroughV3.IconCornerTiny", "Tiny Corner Feeding Trough build icon");
        }

        if (variant == TroughVariant.ChickenBowl)
        {
            return Icons[variant] = TroughModelV3.CreateIcon("AnimalFeedingTroughV3.IconChickenBowl", "Chicken Feeding Bowl build icon");
        }

        // Reached only for enum values not listed above; a rendered sprite is cached, and a null
        // result falls through to the fallback.
        try
        {
            Sprite rendered = RenderModelIcon(variant);
            if (rendered)
            {
                Icons[variant] = rendered;
                return rendered;
            }
        }
        catch (System.Exception exception)
        {
            // The exception is logged and the fallback below is built, so this path does not throw
            // out of Create.
            Debug.LogWarning("[Animal Feeding Trough] Could not render the " + variant +
                " build icon; using the safe embedded fallback. " + exception.Message);
        }

        // Fall back to a scaled copy of the normal trough icon rather than null.
        Sprite fallback = TroughModelV3.CreateIcon();
        Texture2D source = fallback.texture;
        int width = source.width;
        int height = source.height;
        // The output keeps the source's size. Content is stretched about the center, and pixels
        // that map outside the source stay transparent.
        Texture2D texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
        texture.name = "Animal Feeding Trough " + variant + " build icon";

        // Scale the icon horizontally by the variant's length; the small trough is also made shorter.
        Color[] sourcePixels = source.GetPixels();
        Color empty = new Color(0f, 0f, 0f, 0f);
        float horizontalScale = TroughVariantGeometry.LengthScale(variant);
        float verticalScale = variant == TroughVariant.Small ? 0.74f : 1f;
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                // Inverse mapping: each output pixel samples the source at its distance from the
                // center divided by the scale, with 0.01 as the smallest divisor. Example with
                // width 64 and scale 0.8: x = 0 gives -8, which is outside, so it stays
                // transparent; x = 40 gives 42.
                float sourceX = (x - width * 0.5f) / Mathf.Max(0.01f, horizontalScale) + width * 0.5f;
                float sourceY = (y - height * 0.5f) / verticalScale + height * 0.5f;
                Color value = empty;
                if (sourceX >= 0f && sourceX < width && sourceY >= 0f && sourceY < height)
                {
                    // GetPixels returns rows from the bottom up, so the index is row times width
                    // plus column; the clamps keep truncated coordinates inside the array.
                    value = sourcePixels[Mathf.Clamp((int)sourceY, 0, height - 1) * width +
                        Mathf.Clamp((int)sourceX, 0, width - 1)];
                }

                texture.SetPixel(x, y, value);
            }
        }

        texture.Apply(false, false);
        texture.wrapMode = TextureWrapMode.Clamp;
        // Pixels per unit equals the width, so the sprite is one unit wide.
        return Icons[variant] = Sprite.Create(texture, new Rect(0f, 0f, width, height), new Vector2(0.5f, 0.5f), width);
    }

    /// <summary>
    /// Returns null on a Null graphics device or when the staged model has no renderers; Create
    /// then uses the fallback.
    /// </summary>
    private static Sprite RenderModelIcon(TroughVariant variant)
    {
        if (SystemInfo.graphicsDeviceType == GraphicsDeviceType.Null)
        {
            return null;
        }

        GameObject stage = new GameObject("selvero_IconStage_" + variant);
        AssetBundleTroughModel.Instantiate(stage.transform, variant);
        foreach (Transform item in stage.GetComponentsInChildren<Transform>(true))
        {
            item.gameObject.layer = 31; // Camera below renders only this isolated stage.
            // Feed children are forced active so the icon shows a filled trough.
            if (item.name == TroughModelV3.FeedName)
            {
                item.gameObject.SetActive(true);
            }
        }

        Renderer[] renderers = stage.GetComponentsInChildren<Renderer>(true);
        if (renderers.Length == 0)
        {
            Object.DestroyImmediate(stage);
            return null;
        }

        // The combined bounds of all renderers, used to frame the camera.
        Bounds bounds = renderers[0].bounds;
        for (int index = 1; index < renderers.Length; index++)
        {
            bounds.Encapsulate(renderers[index].bounds);
        }

        GameObject cameraObject = new GameObject("selvero_IconCamera");
        Camera camera = cameraObject.AddComponent<Camera>();
        camera.cullingMask = 1 << 31;
        camera.clearFlags = CameraClearFlags.SolidColor;
        camera.backgroundColor = new Color(0f, 0f, 0f, 0f);
        camera.orthographic = true;

        // Isometric framing; corner variants are viewed from the opposite corner.
        if (variant == TroughVariant.ChickenBowl)
        {
            camera.orthographicSize = Mathf.Max(bounds.extents.y * 2.1f,
                Mathf.Max(bounds.extents.x, bounds.extents.z) * 0.88f) + 0.1f;
            camera.transform.position = bounds.center + new Vector3(6f, 4f, -7f);
            camera.transform.LookAt(bounds.center + Vector3.up * 0.015f);
        }
        else if (variant == TroughVariant.Corner ||
                 variant == TroughVariant.CornerCompact ||
                 variant == TroughVariant.CornerTiny)
        {
            camera.orthographicSize = Mathf.Max(bounds.extents.y * 1.9f,
                Mathf.Max(bounds.extents.x, bounds.extents.z) * 0.96f) + 0.24f;
            camera.transform.position = bounds.center + new Vector3(-6f, 4f, 7f);
            camera.transform.LookAt(bounds.center + Vector3.up * 0.035f);
        }
        else
        {
            // orthographicSize is half the view height, taken as the larger of the scaled height
            // and the scaled widest horizontal extent, plus a margin. Example with extents (2,
            // 0.5, 0.6): max(0.85, 1.44) + 0.18 = 1.62.
            camera.orthographicSize = Mathf.Max(bounds.extents.y * 1.7f,
                Mathf.Max(bounds.extents.x, bounds.extents.z) * 0.72f) + 0.18f;
            camera.transform.position = bounds.center + new Vector3(6f, 4f, -7f);
            camera.transform.LookAt(bounds.center + Vector3.up * 0.04f);
        }

        GameObject lightObject = new GameObject("selvero_IconLight");
        Light light = lightObject.AddComponent<Light>();
        light.type = LightType.Directional;
        light.intensity = 1.25f;
        light.cullingMask = 1 << 31;
        lightObject.transform.rotation = Quaternion.Euler(42f, -35f, 0f);

        // The render texture uses a 24-bit depth buffer and 4x antialiasing; the active render
        // texture is saved and restored at the end.
        RenderTexture rendered = new RenderTexture(256, 256, 24, RenderTextureFormat.ARGB32);
        rendered.antiAliasing = 4;
        camera.targetTexture = rendered;
        RenderTexture previousTexture = RenderTexture.active;
        // First pass renders the whole model and reads it back into captured.
        camera.Render();
        RenderTexture.active = rendered;
        Texture2D captured = new Texture2D(256, 256, TextureFormat.RGBA32, false);
        captured.name = "Animal Feeding Trough " + variant + " current model icon v2";
        captured.ReadPixels(new Rect(0f, 0f, 256f, 256f), 0, 0);
        captured.Apply(false, false);

        // The second pass renders only renderers that were enabled and whose names match
        // IsDarkIconDetail. Its alpha becomes the detail mask, and the original enabled flags are
        // restored afterwards.
        bool[] enabledState = new bool[renderers.Length];
        for (int index = 0; index < renderers.Length; index++)
        {
            enabledState[index] = renderers[index].enabled;
            renderers[index].enabled = enabledState[index] && IsDarkIconDetail(renderers[index].transform.name);
        }

        camera.Render();
        RenderTexture.active = rendered;
        Texture2D details = new Texture2D(256, 256, TextureFormat.RGBA32, false);
        details.ReadPixels(new Rect(0f, 0f, 256f, 256f), 0, 0);
        details.Apply(false, false);
        for (int index = 0; index < renderers.Length; index++)
        {
            renderers[index].enabled = enabledState[index];
        }

        MatchNormalTroughIconColors(captured, details);
        Object.DestroyImmediate(details);
        captured.wrapMode = TextureWrapMode.Clamp;

        RenderTexture.active = previousTexture;
        camera.targetTexture = null;
        Object.DestroyImmediate(rendered);
        Object.DestroyImmediate(lightObject);
        Object.DestroyImmediate(cameraObject);
        Object.DestroyImmediate(stage);

        return Sprite.Create(captured, new Rect(0f, 0f, 256f, 256f), new Vector2(0.5f, 0.5f), 256f);
    }

    /// <summary>
    /// Case-insensitive substring match on the object's name.
    /// </summary>
    private static bool IsDarkIconDetail(string name)
    {
        string value = name.ToLowerInvariant();
        return value.Contains("foot") || value.Contains("iron") || value.Contains("band") ||
            value.Contains("brace") || value.Contains("rune") || value.Contains("cross support");
    }

    /// <summary>
    /// Recolors the texture in place. Pixels are matched to the mask by index, so both textures
    /// must have the same size.
    /// </summary>
    private static void MatchNormalTroughIconColors(Texture2D texture, Texture2D detailMask)
    {
        Color[] pixels = texture.GetPixels();
        Color[] mask = detailMask.GetPixels();
        for (int index = 0; index < pixels.Length; index++)
        {
            Color pixel = pixels[index];
            // Nearly transparent pixels are left as rendered.
            if (pixel.a <= 0.01f)
            {
                continue;
            }

            // Weighted lightness of the rendered color, clamped to 0 to 1.
            float lightness = Mathf.Clamp01(pixel.r * 0.30f + pixel.g * 0.59f + pixel.b * 0.11f);
            if (mask[index].a > 0.02f)
            {
                // Dark metal details keep their rendered color.
                pixels[index] = pixel;
                continue;
            }

            // The exponent barely changes the lightness, which is then mapped onto a brown ramp
            // while keeping alpha. Example: lightness 0.5 gives about 0.507 and a color of about
            // (0.44, 0.27, 0.15).
            float compressed = Mathf.Pow(lightness, 0.98f);
            pixels[index] = new Color(Mathf.Clamp01(0.055f + compressed * 0.76f),
                Mathf.Clamp01(0.035f + compressed * 0.46f),
                Mathf.Clamp01(0.020f + compressed * 0.25f),
                pixel.a);
        }

        texture.SetPixels(pixels);
        texture.Apply(false, false);
    }
}
