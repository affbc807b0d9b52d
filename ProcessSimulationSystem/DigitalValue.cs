/*
 * Holds one integer behind a lock so the simulation thread and callers can share it, raising
 * PropertyChanged with "Value" after each set.
 */
using System.ComponentModel;

namespace ProcessSimulationSystem {
    public class DigitalValue:INotifyPropertyChanged {

        private object valuelock = new object();
        private int value;

        public void SetValue(int value) {
            lock (valuelock) {
                this.value = value;
                // Handlers run inside the lock on the setting thread, so a slow handler delays
                // other reads and writes.
                NotifyPropertyChanged("Value");
            }
        }
        public int GetValue() {
            lock (valuelock) {
                return value;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName) {
            PropertyChangedEventHandler handler=PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
