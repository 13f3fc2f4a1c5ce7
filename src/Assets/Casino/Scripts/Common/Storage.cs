/*
 * Keeps key-value data in Unity's PlayerPrefs behind a scene singleton and persists a list of
 * purchase transactions there as JSON. Awake publishes the instance, so Instance stays null until
 * it has run. On startup Awake wipes every stored key when a saved app version differs from
 * AppClient.AppVersion. The transaction methods each read the whole list from one key through
 * GetTransactions, change it, and write it back as serialized text. Writes stay in PlayerPrefs'
 * memory until Persist is called.
 */
using UnityEngine;
using SimpleJson;
using Assets.Casino.Scripts.Model;

namespace Assets.Casino.Scripts.Common
{
    public class Storage : MonoBehaviour
    {
        /// <summary>
        /// Keys under which the stored app version and the serialized transaction list live.
        /// </summary>
        const string _appVersionString = "AppVersion";
        const string _transactionKey = "TransactionKey";

        /// <summary>
        /// Static, so every instance shares it; it serializes the PlayerPrefs calls in Get, the
        /// string Save, Delete and DeleteAll.
        /// </summary>
        private static object _lock = new object();

        /// <summary>
        /// Holds the component whose Awake ran last.
        /// </summary>
        private static Storage instance = null;
        public static Storage Instance
        {
            get
            {
                return instance;
            }
        }

        void Awake()
        {
            instance = this;

            var appVersion = Instance.Get(_appVersionString);
            // PlayerPrefs returns an empty string for a missing key, so a first run with no stored
            // version skips the wipe.
            if (!string.IsNullOrEmpty(appVersion) && !appVersion.Equals(AppClient.AppVersion))
            {
                Debug.Log("Delete " + appVersion + " storage");
                // Removes every PlayerPrefs key, the transaction list included.
                Instance.DeleteAll();
            }
        }

        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        public void Save(string key, string value)
        {
            lock (_lock)
            {
                PlayerPrefs.SetString(key, value);
            }
        }

        /// <summary>
        /// Writes pending PlayerPrefs changes to disk; the other methods only change them in
        /// memory.
        /// </summary>
        public void Persist()
        {
            PlayerPrefs.Save();
        }

        public bool Save(string key, JsonObject json)
        {
            // Stores nothing for an empty key or a null object and reports false.
            if (string.IsNullOrEmpty(key) || json == null)
            {
                return false;
            }

            PlayerPrefs.SetString(key, SimpleJson.SimpleJson.SerializeObject(json));
            return true;
        }

        public void Delete(string key)
        {
            lock (_lock)
            {
                PlayerPrefs.DeleteKey(key);
            }
        }

        public void DeleteAll()
        {
            lock (_lock)
            {
                PlayerPrefs.DeleteAll();
            }
        }

        /// <summary>
        /// Returns null when the key is missing, holds an empty string or holds text that
        /// SimpleJson can't parse.
        /// </summary>
        public JsonObject GetJsonObject(string key)
        {
            object obj = null;
            string str = PlayerPrefs.GetString(key);
            if (!string.IsNullOrEmpty(str))
            {
                SimpleJson.SimpleJson.TryDeserializeObject(str, out obj);
            }

            if (obj != null)
            {
                return (JsonObject)obj;
            }

            return null;
        }

        public string Get(string key)
        {
            lock (_lock)
            {
                return PlayerPrefs.GetString(key);
            }
        }

        /// <summary>
        /// Reads the whole stored list, appends the new transaction tagged with goodType ("shop"
        /// unless given), and saves the full list again.
        /// </summary>
        public void AddTransaction(JsonObject jsonObject, string goodType = "shop")
        {
            Transactions transactions = GetTransactions();
            Transaction transaction = JsonHelper.DeserializeObject<Transaction>(jsonObject);
            transaction.goodType = goodType;
            transactions.transactionList.Add(transaction);

            string value = JsonHelper.SerializeObject(transactions);
            this.Save(_transactionKey, value);
        }

        /// <summary>
        /// The change to the matching transaction is made by Transactions, and this method then
        /// writes the whole list back.
        /// </summary>
        public void MarkTransactionComplete(string token)
        {
            Transactions transactions = GetTransactions();
            transactions.MarkTransactionComplete(token);

            this.UpdateTransactions(transactions);
        }

        public Transaction GetTransaction()
        {
            Transactions transactions = this.GetTransactions();
            // Logs the stored count on every call.
            Debug.Log("Total transaction:"+transactions.transactionList.Count);
            return transactions.GetInCompleteTransaction();
        }

        public void PutbackTransaction(string token)
        {
            Transactions transactions = this.GetTransactions();
            transactions.PutbackTransaction(token);

            UpdateTransactions(transactions);
        }

        private void UpdateTransactions(Transactions transactions)
        {
            // A null list is not written, so the stored text stays as it was.
            if (transactions != null)
            {
                string value = JsonHelper.SerializeObject(transactions);
                this.Save(_transactionKey, value);
            }
        }

        /// <summary>
        /// A missing or empty key gives a new empty list; text that fails to deserialize gives
        /// null, because JsonHelper returns default(T).
        /// </summary>
        private Transactions GetTransactions()
        {
            Transactions transactions = null;
            string value = this.Get(_transactionKey);
            if (string.IsNullOrEmpty(value))
            {
                transactions = new Transactions();
            }
            else
            {
                transactions = JsonHelper.DeserializeObject<Transactions>(value);
            }

            return transactions;
        }
    }
}
