/*
 * Shows one news image by downloading it from a URL into a Unity Image and sizing its
 * LayoutElement to fit. SetImage starts the download coroutine and, when a link URL is given,
 * turns the object into a tinting Button that opens that URL. The coroutine decodes the response
 * into a texture, makes a sprite from it, then sets the preferred width (capped by the
 * RectTransform width) and derives the preferred height from the texture's aspect ratio.
 */
using scene.ui;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
public class NewsImage : MonoBehaviour {

  public Image img;

  LayoutElement _layout;

  void Start() {
    _layout = GetComponent<LayoutElement>();
  }

  /// <summary>
  /// Width and height of -1 mean no size was requested, and an empty or null link URL leaves the
  /// image unclickable.
  /// </summary>
  public void SetImage(string imageUrl, float width = -1f, float height = -1f, string linkUrl = null) {
    StartCoroutine(download(imageUrl, width, height));

    // apply link
    if (!string.IsNullOrEmpty(linkUrl)) {
      var button = gameObject.AddComponent<Button>();
      var colors = button.colors;
      colors.highlightedColor = UiController.HIGHLIGHTED_COLOR;
      colors.pressedColor = UiController.PRESSED_COLOR;
      button.colors = colors;
      button.transition = Selectable.Transition.ColorTint;
      button.targetGraphic = img;

      // The lambda captures linkUrl, so each image opens the URL it was given.
      button.onClick.AddListener(() => Application.OpenURL(linkUrl));
    }
  }

  IEnumerator download(string url, float requestedWidth = -1f, float requestedHeight = -1f) {
    // The 1x1 texture is only a holder; LoadImageIntoTexture resizes it to the downloaded image.
    var texture = new Texture2D(1, 1);

    using (var www = new WWW(url)) {
      yield return www;

      // On a download error the coroutine ends early, so the sprite and layout keep their previous
      // values.
      if (!string.IsNullOrEmpty(www.error)) {
        yield break;
      }
      www.LoadImageIntoTexture(texture);
    }
    var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));
    img.sprite = sprite;

    // The layout is touched only after the download has been awaited.
    var originalSize = GetComponent<RectTransform>().sizeDelta;
    var aspectRatio = (float)texture.width / texture.height;

    var width = (float)texture.width; // default size is fine
    // width has been set 
    if (requestedWidth != -1) {
      // A requested width is capped at the element's width: with a sizeDelta width of 400, a
      // request of 500 gives 400 and a request of 300 gives 300.
      width = requestedWidth > originalSize.x ? originalSize.x : requestedWidth;
    } else if (texture.width > originalSize.x) {
      // original size is too big --> decrease
      width = originalSize.x;
    }

    _layout.preferredWidth = width;
    // Height follows from the aspect ratio, e.g. an 800x600 texture in a 400-wide element gets
    // width 400 and height 400 / (800/600) = 300.
    _layout.preferredHeight = _layout.preferredWidth / aspectRatio;
  }
}
