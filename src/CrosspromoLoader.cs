/*
 * Parses cross-promotion entries from JSON into a shared static list. Each entry is identified by
 * the MD5 of its JSON text. A coroutine on the singleton then checks each link and downloads its
 * icon as a sprite, raising OnNewItemIsReady per item. ItemsID, GetSprite and GetUrl read that
 * list by id.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.Networking;

public class CrosspromoLoader : MonoSingleton<CrosspromoLoader>
{
    private class Item
    {
        public Item(string id, string linkUrl, string iconUrl)
        {
            this.id = id;
            this.linkUrl = linkUrl;
            this.iconUrl = iconUrl;
            isValid = false;
        }

        public string id { get; private set; }
        public string linkUrl { get; private set; }
        public string iconUrl { get; private set; }
        public Sprite img { get; private set; }
        /// <summary>
        /// Ready means a sprite is set. Valid means the link URL answered without error.
        /// </summary>
        public bool isReady { get { return img != null; } }
        public bool isValid { get; private set; }
        public void SetValid()
        {
            isValid = true;
        }
        public void SetLoaded(Sprite img)
        {
            this.img = img;
        }
    }
    /// <summary>
    /// Static and shared by every call and coroutine; additions and queue building lock it.
    /// </summary>
    static List<Item> processedItems = new List<Item>();

    public static Action<string> OnNewItemIsReady;
    /// <summary>
    /// Builds a new list on each read, holding only items whose icon is loaded.
    /// </summary>
    public static List<string> ItemsID
    {
        get
        {
            return processedItems
                    .Where(itm => itm.isReady)
                    .Select(itm => itm.id)
                    .ToList();
        }
    }

    /// <summary>
    /// Gives null for an unknown id and for an item whose icon is not loaded yet.
    /// </summary>
    public static Sprite GetSprite(string id)
    {
        Item itm = processedItems.Find(i => i.id == id);
        return itm == null ? null : itm.img;
    }
    public static string GetUrl(string id)
    {
        Item itm = processedItems.Find(i => i.id == id);
        return itm == null ? null : itm.linkUrl;
    }
    /// <params> 
    /// json string example: {"url":"<store link>","icon":"<icon link>"}
    /// </params>
    public static void LoadCrosspromo(string json)
    {
        if (String.IsNullOrEmpty(json))
            return;
        
        var jsonObj = new JSONObject(json);
        string[] rIDs = {"url", "icon"};
        lock (processedItems)
        {
            // Entries missing either field are skipped. Identical entries hash to the same id and
            // are added only once.
            for (int i = 0; i < jsonObj.Count; i++)
            {
                if (!jsonObj[i].HasFields(rIDs))
                    continue;
                
                var jsonHash = MD5Hash(jsonObj[i].ToString());
                if (processedItems.FindIndex(itm => (itm.id == jsonHash)) >= 0)
                    continue;
                
                string linkUrl = ClearString(jsonObj[i].GetField(rIDs[0]).str);
                string iconUrl = ClearString(jsonObj[i].GetField(rIDs[1]).str);
                processedItems.Add(new Item(jsonHash, linkUrl, iconUrl));
            }
        }
        // Each call starts a new coroutine, which queues every item still without a sprite,
        // including items queued by earlier calls.
        Instance.StartCoroutine(LoadAndValidateCrosspromo());
    }

    static IEnumerator LoadAndValidateCrosspromo()
    {
        Queue<Item> toLoad = new Queue<Item>(processedItems.Count);
        lock (processedItems)
        {
            foreach (Item itm in processedItems.FindAll(itm => !itm.isReady))
                toLoad.Enqueue(itm);
        }

        if (toLoad.Count == 0)
            yield break;

        // Realtime waits are not affected by Time.timeScale.
        float interval = 5f;
        while (toLoad.Count > 0)
        {
            // While offline, the head item stays queued and is checked again every 5 seconds.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                yield return new WaitForSecondsRealtime(interval);
                continue;
            }

            Item itm = toLoad.Dequeue();
            // Valid items here are retries after a failed icon download, so they wait 5 seconds
            // first.
            if (itm.isValid)
            {
                yield return new WaitForSecondsRealtime(interval);
            }
            WWW www = new WWW(itm.linkUrl);
            yield return www;
            // A failed link drops the item from this run. A failed icon puts the item back at the
            // end of the queue.
            if (String.IsNullOrEmpty(www.error))
            {
                www.Dispose();
                itm.SetValid();
                
                www = new WWW(itm.iconUrl);
                yield return www;
                if (String.IsNullOrEmpty(www.error))
                {
                    // The sprite uses the full texture with its pivot at the bottom-left corner.
                    // Each read of www.texture makes a new texture, so it is read once.
                    Texture2D texture = www.texture;
                    Sprite s = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
                    if (s != null)
                    {
                        s.name = itm.id;
                        itm.SetLoaded(s);
                        OnNewItemIsReady?.Invoke(itm.id);
                    }
                } else {
                    toLoad.Enqueue(itm);
                }
            }
            // Disposes the request still open: the link request on failure, the icon request
            // otherwise.
            www.Dispose();
        }
    }
    static string ClearString(string str)
    {
        return WWW.UnEscapeURL(str).Replace(@"\", string.Empty);
    }

    /// <summary>
    /// Hashes the UTF-8 bytes and writes each byte as two lowercase hex digits, giving 32
    /// characters.
    /// </summary>
    public static string MD5Hash(string input)
    {
        StringBuilder hash = new StringBuilder();
        MD5CryptoServiceProvider md5provider = new MD5CryptoServiceProvider();
        byte[] bytes = md5provider.ComputeHash(new UTF8Encoding().GetBytes(input));

        for (int i = 0; i < bytes.Length; i++)
        {
            hash.Append(bytes[i].ToString("x2"));
        }
        return hash.ToString();
    }
}
