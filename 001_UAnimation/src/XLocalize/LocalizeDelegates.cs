/*
 * Delegate hooks for loading a text asset by path and decoding its content, either directly or as
 * a coroutine with progress and completion callbacks.
 */
using System;
using System.Collections;
using UnityEngine;

namespace XLocalize
{
    public delegate Collection Decoder(string content);

    public delegate IEnumerator DecoderAsync(string content, Action<float> onProgress, Action<Collection> onDone);

    public delegate TextAsset Loader(string path);
}
