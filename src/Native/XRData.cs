using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.Native {
	public interface IXRData {
		int RowCount { get; }
		int RowIndex { get; }
		void OffsetRowIndex(int offset);
		object GetColumnValue(string columnName);
	}
	public interface IXRDataProvider {
		IXRData GetXRData(object dataSource, string dataMember);
	}
	/// <summary>
	/// Wraps one BindingContext: the data of a source and list member is its currency manager,
	/// the same object each time it is asked for. No source gives one empty row.
	/// </summary>
	public class XRDataProvider : IXRDataProvider {
		BindingContext context = new BindingContext();
		Dictionary<BindingManagerBase, XRData> data = new Dictionary<BindingManagerBase, XRData>();
		XRData empty = new XRData(null);
		public IXRData GetXRData(object dataSource, string dataMember) {
			if(dataSource == null)
				return empty;
			CurrencyManager manager = (CurrencyManager)context[dataSource, dataMember];
			XRData result;
			if(!data.TryGetValue(manager, out result))
				data[manager] = result = new XRData(manager);
			return result;
		}
	}
	class XRData : IXRData {
		CurrencyManager manager;
		public XRData(CurrencyManager manager) {
			this.manager = manager;
		}
		public int RowCount { get { return manager == null ? 1 : manager.Count; } }
		public int RowIndex { get { return manager == null ? 0 : manager.Position; } }
		public void OffsetRowIndex(int offset) {
			if(manager != null)
				manager.Position += offset;
		}
		public object GetColumnValue(string columnName) {
			if(manager == null || manager.Count == 0)
				return null;
			PropertyDescriptor property = manager.GetItemProperties().Find(columnName, true);
			return property == null ? null : property.GetValue(manager.Current);
		}
	}
	/// <summary>
	/// Walks controls and all their nested controls, depth first.
	/// </summary>
	public class NestedComponentEnumerator {
		Stack<IEnumerator> stack = new Stack<IEnumerator>();
		XRControl current;
		public NestedComponentEnumerator(XRControlCollection controls) {
			stack.Push(controls.GetEnumerator());
		}
		public XRControl Current { get { return current; } }
		public bool MoveNext() {
			while(stack.Count > 0) {
				if(stack.Peek().MoveNext()) {
					current = (XRControl)stack.Peek().Current;
					stack.Push(current.Controls.GetEnumerator());
					return true;
				}
				stack.Pop();
			}
			return false;
		}
	}
	/// <summary>
	/// Walks the items of a collection that are of one type.
	/// </summary>
	public class TypedComponentEnumerator {
		IEnumerator en;
		Type type;
		public TypedComponentEnumerator(IEnumerable collection, Type type) {
			en = collection.GetEnumerator();
			this.type = type;
		}
		public object Current { get { return en.Current; } }
		public bool MoveNext() {
			while(en.MoveNext())
				if(type.IsInstanceOfType(en.Current))
					return true;
			return false;
		}
	}
}
