/*
 * Each read first calls Reset when IsValid is false and then returns the base value; writes go
 * straight to the base.
 */
using System;

namespace QuizApp.Services
{
    public class AutoResetVariable<T> : ManualResetVariable<T>
    {
        public override T Value
        {
            get
            {
                if (!IsValid)
                {
                    Reset();
                }

                return base.Value;
            }
            set => base.Value = value;
        }

        public AutoResetVariable(Database db, string variableName, Func<T> defaultValueFunc)
            : base(db, variableName, defaultValueFunc)
        {
        }
    }
}
