using System.Collections.Generic;
using EltaDex.Misc;
using EltaDex.Pool;

namespace EltaDex.Utils
{
    /// <summary>
    /// One step of a ControlFlow. The step gets the previous step's result and must call success or
    /// error exactly once.
    /// </summary>
    public class ControlFlowStep<T> : ITypePool, IControlFlowStep {
        public ControlFlow flow;

        public IControlFlowStep prev;
        public IControlFlowStep next;

        private System.Action callback;
        public T result;

        public System.Action<T> success;
        public System.Action<ErrorCode> error;

        public static ControlFlowStep<T> Create(ControlFlow flow, System.Action<ControlFlowStep<T>> callback)
        {
            ControlFlowStep<T> step = TypePool.Get<ControlFlowStep<T>>();

            step.WrapCallback(callback);

            step.flow = flow;
            
            return step;
        }

        public void Reset() {
            flow = null;
            prev = null;
            next = null;
            
            callback = null;
        }

        public void WrapCallback (System.Action<ControlFlowStep<T>> stepCallback) {
            callback = () => {
                // The previous result is cast to this step's T. Chaining steps of different result
                // types throws an InvalidCastException.
                result = (prev != null) ? (T)prev.GetResult() : default(T);
                // The handlers are assigned on each run, so the step callback can call success or
                // error only after MoveNext has started.
                success = OnStepSuccess;
                error = OnStepError;

                stepCallback.Invoke(this);
            };
        }

        public object GetResult () {
            return result;
        }

        public void Break(object reason = null) {
            flow.Break(reason);
        }

        /// <summary>
        /// Links both directions, so the next step can read this step's result.
        /// </summary>
        public void SetNext(IControlFlowStep next) {
            this.next = next;
            this.next.SetPrev(this);
        }

        public void SetPrev (IControlFlowStep prev) {
            this.prev = prev;
        }

        /// <summary>
        /// Resends the current result, which is the previous step's output, as this step's success.
        /// </summary>
        public void SuccessNext() {
            success(result);
        }

        private void OnStepSuccess(T result)
        {
            this.result = result;
            // Results are stored in completion order, so GetResult(i) on the flow matches the i-th
            // finished step.
            flow.AddResult(result);

            if (next != null)
                next.MoveNext();
            else
            {
                // The control flow has completed - the last step was finished
                flow.Complete();

                // We can now recycle the control flow utility
                TypePool.Recycle(this);
            }
        }

        private void OnStepError(ErrorCode error) {
            if (flow.OnErrorCallback != null)
                flow.OnErrorCallback(error);

            // Without ContinueOnError, the flow breaks on the first error after the error callback
            // has run, and no later step runs.
            if (!flow.continueOnError)
            {
                Break(error);
                return;
            }

            if (next != null)
                next.MoveNext();
            else
            {
                // The control flow has completed - the last step was finished
                flow.Complete();

                // We can now recycle the control flow utility
                TypePool.Recycle(this);
            }
        }

        public void MoveNext() {
            callback();
        }
    }



    /// <summary>
    /// Chains asynchronous steps that run in the order they were added. Reset clears the flow when
    /// it returns to the TypePool.
    /// </summary>
    public class ControlFlow : ITypePool {
        private IControlFlowStep lastItem;

        private IControlFlowStep firstItem;

        private System.Action<ControlFlow> OnCompleteCallback = null;
        public System.Action<ErrorCode> OnErrorCallback = null;

        private System.Action<object> explain;
        private List<object> results;

        public bool continueOnError = false;

        public void Reset() {
            lastItem = null;
            firstItem = null;
            OnCompleteCallback = null;
            OnErrorCallback = null;
            results = null;
            explain = null;
            continueOnError = false;
        }

        /// <summary>
        /// Creates a control flow, reusing a pooled instance when available
        /// </summary>
        public static ControlFlow Create()
        {
            return TypePool.Get<ControlFlow>();
        }

        public ControlFlow Add<T> (System.Action<ControlFlowStep<T>> callback) {
            IControlFlowStep step = ControlFlowStep<T>.Create(this, callback);

            if (lastItem != null)
                lastItem.SetNext(step);
            else
                firstItem = step;

            lastItem = step;

            return this;
        }
        
        /// <summary>
        /// The step waits 0.036 seconds before passing the previous result on unchanged.
        /// </summary>
        public ControlFlow WaitAFrame() {
            Add<object> (step => {
                Timer.Wait(0.036f, step.SuccessNext).Owner("ControlFlow").Start();
            });

            return this;
        }

        public ControlFlow Add(System.Action<ControlFlowStep<object>> callback) {
            IControlFlowStep step = ControlFlowStep<object>.Create(this, callback);

            if (lastItem != null)
                lastItem.SetNext(step);
            else
                firstItem = step;

            lastItem = step;

            return this;
        }

        public void AddResult (object result) {
            if (results == null)
                results = new List<object>();

            results.Add(result);
        }

        /// <summary>
        /// Returns null for an index past the recorded results. The results list is created only by
        /// the first AddResult, so calling this before any step has finished throws.
        /// </summary>
        public object GetResult (int stepIndex) {
            if (!(results.Count >= 0 && results.Count > stepIndex))
                return null;
            
            return results[stepIndex];
        }

        /// <summary>
        /// The completion callback runs before the flow is recycled, so it can still read results.
        /// Do not keep the flow after this call, because Reset clears it.
        /// </summary>
        public void Complete() {
            // Only call the Complete callback if the user provided one
            if (OnCompleteCallback != null)
                OnCompleteCallback(this);

            // If we've reached the end of the control flow, we're now ready to recycle the instance so it can be reused later
            TypePool.Recycle<ControlFlow>(this);
        }
        
        public void Restart() {

        }

        /// <summary>
        /// Breaks the specified reason.
        /// </summary>
        /// <param name="reason">Reason.</param>
        public void Break(object reason = null) {

            if (explain != null)
                explain(reason != null ? reason : "No particular reason");

            // If we've reached the end of the control flow, we're now ready to recycle the instance so it can be reused later
            TypePool.Recycle<ControlFlow>(this);
        }

        /// <summary>
        /// Indicates the flow that it must ignore execution errors and must
        /// continue to the next task otherwise it will stop and an error callback will be triggered.
        /// </summary>
        /// <returns>The on error.</returns>
        public ControlFlow ContinueOnError() {
            continueOnError = true;
            return this;
        }

        /// <summary>
        /// Call a function to handle a flow execution error break
        /// </summary>
        /// <param name="explain">Explain.</param>
        public ControlFlow OnBreak(System.Action<object> explain) {
            this.explain = explain;

            return this;
        }

        /// <summary>
        /// Call a function to handle a flow execution error
        /// </summary>
        /// <param name="errorHandler">Error handler.</param>
        public ControlFlow OnError(System.Action<ErrorCode> errorHandler) {
            OnErrorCallback = errorHandler;

            return this;
        }

        /// <summary>
        /// Specify a callback to be executed when the control flow has completed.
        /// </summary>
        public ControlFlow Start(System.Action<ControlFlow> result)
        {
            OnCompleteCallback = result;
            
            firstItem.MoveNext();

            return this;
        }

        /// <summary>
        /// Start flow without a callback.
        /// </summary>
        public ControlFlow Start () {
            firstItem.MoveNext();

            return this;
        }
    }
}
