/*
 * Test completion contract; the Bolt version records Finish in a flag, which WaitForFinishAsync
 * polls once per UniTask.Yield.
 */
using System;
using Cysharp.Threading.Tasks;
using LoG.Core.Injection;

namespace LoG
{
    public abstract class TestManager
    {
        public abstract void Finish();

        public abstract void Fail(string reason);

        public abstract UniTask WaitForFinishAsync();
    }
    
    [Bolt]
    public partial class TestManagerBolt : TestManager
    {
        [InjectField]
        private Log _log;

        private bool _isFinished;
        
        [Bolt]
        public override void Finish()
        {
            _isFinished = true;
        }

        public override async UniTask WaitForFinishAsync()
        {
            // Never ends if Finish is not called; the flag is never reset, so later waits return
            // at once.
            while (!_isFinished)
            {
                await UniTask.Yield();
            }
        }
    }
}
