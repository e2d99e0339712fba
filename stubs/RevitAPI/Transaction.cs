// Stand-in for Revit's API: transactions, sub-transactions and groups. Rolling back restores every element
// as it was at the start; committing a transaction runs the registered updaters on what it changed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public enum TransactionStatus
    {
        Uninitialized = 0,
        Started,
        RolledBack,
        Committed,
        Pending,
        Error,
        Proceed,
    }

    public abstract class TransactionBase : IDisposable
    {
        protected readonly Document document;
        protected Dictionary<int, Tuple<Element, XElement>> snapshot;
        private int savedNextId;
        protected TransactionStatus status = TransactionStatus.Uninitialized;

        protected TransactionBase(Document document)
        {
            this.document = document;
        }

        public TransactionStatus GetStatus()
        {
            return status;
        }

        public bool HasStarted()
        {
            return status != TransactionStatus.Uninitialized;
        }

        public bool HasEnded()
        {
            return status == TransactionStatus.Committed || status == TransactionStatus.RolledBack;
        }

        protected TransactionStatus Begin()
        {
            if (status == TransactionStatus.Started) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has already been started.");
            snapshot = document.TakeSnapshot();
            savedNextId = document.nextId;
            document.openTransactions.Push(this);
            status = TransactionStatus.Started;
            return status;
        }

        protected void End(TransactionStatus endStatus)
        {
            if (status != TransactionStatus.Started) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has not been started.");
            if (document.openTransactions.Peek() != this) throw new Autodesk.Revit.Exceptions.InvalidOperationException("An inner transaction is still open.");
            if (endStatus == TransactionStatus.RolledBack)
            {
                document.Restore(snapshot, savedNextId);
            }
            document.openTransactions.Pop();
            status = endStatus;
        }

        public virtual TransactionStatus RollBack()
        {
            End(TransactionStatus.RolledBack);
            return status;
        }

        public void Dispose()
        {
            if (status == TransactionStatus.Started) RollBack();
        }
    }

    public class Transaction : TransactionBase
    {
        /// <summary>
        /// The options are only kept and handed back; nothing here reads them on commit or
        /// rollback, while Revit applies them, preprocessor included, when the transaction ends.
        /// </summary>
        private FailureHandlingOptions failureOptions = new FailureHandlingOptions();

        public Transaction(Document document) : base(document) { }

        public Transaction(Document document, string name) : base(document)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public TransactionStatus Start()
        {
            if (document.openTransactions.Any(t => t is Transaction)) throw new Autodesk.Revit.Exceptions.InvalidOperationException("Another transaction is open in the document.");
            if (document.openTransactions.Count > 0) throw new Autodesk.Revit.Exceptions.InvalidOperationException("A transaction cannot start inside a sub-transaction.");
            return Begin();
        }

        public TransactionStatus Start(string name)
        {
            Name = name;
            return Start();
        }

        /// <summary>Runs the updaters on the changes, then keeps them.</summary>
        public TransactionStatus Commit()
        {
            UpdaterRegistry.Run(document, snapshot);
            End(TransactionStatus.Committed);
            return status;
        }

        public FailureHandlingOptions GetFailureHandlingOptions()
        {
            return failureOptions;
        }

        public void SetFailureHandlingOptions(FailureHandlingOptions options)
        {
            failureOptions = options;
        }
    }

    public class SubTransaction : TransactionBase
    {
        public SubTransaction(Document document) : base(document) { }

        public TransactionStatus Start()
        {
            if (!document.openTransactions.Any(t => t is Transaction)) throw new Autodesk.Revit.Exceptions.InvalidOperationException("A sub-transaction needs an open transaction.");
            return Begin();
        }

        public TransactionStatus Commit()
        {
            End(TransactionStatus.Committed);
            return status;
        }
    }

    public class TransactionGroup : TransactionBase
    {
        public TransactionGroup(Document document) : base(document) { }

        /// <summary>
        /// The name is dropped here, unlike Revit, where the group keeps it.
        /// </summary>
        public TransactionGroup(Document document, string name) : base(document) { }

        public TransactionStatus Start()
        {
            if (document.openTransactions.Count > 0 && !(document.openTransactions.Peek() is TransactionGroup)) throw new Autodesk.Revit.Exceptions.InvalidOperationException("A group cannot start inside a transaction.");
            status = Begin();
            document.openTransactions.Pop();
            return status;
        }

        /// <summary>
        /// Commit only sets the status and checks nothing, whereas Revit's TransactionGroup.Commit
        /// throws when the group has not been started.
        /// </summary>
        public TransactionStatus Commit()
        {
            status = TransactionStatus.Committed;
            return status;
        }

        public override TransactionStatus RollBack()
        {
            document.openTransactions.Push(this);
            End(TransactionStatus.RolledBack);
            return status;
        }
    }

    public interface IFailuresPreprocessor
    {
    }

    public class FailureHandlingOptions
    {
        public bool ClearAfterRollback { get; private set; }
        public IFailuresPreprocessor FailuresPreprocessor { get; private set; }

        public FailureHandlingOptions SetClearAfterRollback(bool clear)
        {
            ClearAfterRollback = clear;
            return this;
        }

        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor)
        {
            FailuresPreprocessor = preprocessor;
            return this;
        }
    }
}
