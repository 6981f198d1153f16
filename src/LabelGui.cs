/*
 * Turns the text into one child sprite per character that the font's XML describes, replacing any
 * children from an earlier build. setText only stores the string, so nothing on screen changes
 * until Build runs. Build reads the glyph table again on every call. Characters with no entry in
 * that table are dropped and take no space.
 */
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace EvmeTo
{
    /// <summary>
    /// A label in a bitmap font: one child sprite a character, cut from textureFont where the BMFont
    /// XML in textAsset says, each advanced by its xadvance (100 pixels a world unit).
    /// </summary>
    public class LabelGui : MonoBehaviour
    {
        public Texture2D textureFont;
        public TextAsset textAsset;
        public string text = "";

        public void setText(string text)
        {
            this.text = text;
        }

        public void Build()
        {
            // The Skip(1) leaves out the label's own transform, which comes first in the result,
            // so only earlier letters are removed. Inactive ones are included.
            foreach (Transform letter in GetComponentsInChildren<Transform>(true).Skip(1))
            {
                Destroy(letter.gameObject);
            }

            XElement[] glyphs = XDocument.Parse(textAsset.text).Descendants("char").ToArray();
            float x = 0;
            foreach (char c in text)
            {
                // The id attribute is compared with the character's UTF-16 code, so 'A' matches id
                // 65.
                XElement glyph = glyphs.FirstOrDefault(g => (int) g.Attribute("id") == c);
                if (glyph == null)
                {
                    continue;
                }

                float width = (float) glyph.Attribute("width");
                float height = (float) glyph.Attribute("height");
                // BMFont's y counts down from the top of the texture, while the sprite rect counts
                // up from the bottom. With a texture 256 high, y 10 and height 20, the rect starts
                // at 256 - 10 - 20 = 226.
                Rect rect = new Rect((float) glyph.Attribute("x"),
                    textureFont.height - (float) glyph.Attribute("y") - height, width, height);
                GameObject letter = new GameObject(c.ToString());
                letter.transform.parent = transform;
                // x stays in pixels as it accumulates. The centre pivot puts each letter's middle
                // at its pen position.
                letter.transform.localPosition = new Vector3(x / 100, 0, 0);
                letter.AddComponent<SpriteRenderer>().sprite = Sprite.Create(textureFont, rect, new Vector2(0.5f, 0.5f));
                x += (float) glyph.Attribute("xadvance");
            }
        }
    }
}
