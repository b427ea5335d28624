/*
 * Defines the script's time functions as nested Function subclasses, and AddTo registers one
 * instance of each in a Container. Each GetValue pops its arguments off the EvaluatorStack,
 * unwraps them through Value, and returns a new script value wrapper such as Int, Double,
 * DateTime, TimeSpan or Void. ArgumentCount gives the number of values GetValue pops. Now does not
 * override it, so Now keeps the base class default. Each Description getter builds a new
 * FunctionDescription on every read, and its result entry always uses the function's own Type, so
 * the documented return type follows the type passed to the base constructor.
 */
using System;
using System.Collections.Generic;

namespace Scripting
{
    public class TimeFunctions
    {
    	/// <summary>
    	/// Adds a fresh instance of each of the eleven functions below. Calling this twice on the
    	/// same container calls AddIdentifier again with the same names, and how duplicates are
    	/// handled is up to Container.
    	/// </summary>
    	public static void AddTo( Container container )
    	{
    		container.AddIdentifier( new Sleep() );
    		container.AddIdentifier( new Now() );
    		container.AddIdentifier( new SubtractDateTimes() );
    		container.AddIdentifier( new GetDateTimeYear() );
    		container.AddIdentifier( new GetDateTimeMonth() );
    		container.AddIdentifier( new GetDateTimeDay() );
    		container.AddIdentifier( new GetDateTimeHour() );
    		container.AddIdentifier( new GetDateTimeMinute() );
    		container.AddIdentifier( new GetDateTimeSecond() );
    		container.AddIdentifier( new GetDateTimeMillisecond() );
    		container.AddIdentifier( new GetTimeSpanTotalMilliseconds() );
    	}

        /// <summary>
        /// Blocks the evaluating thread for the given number of milliseconds. It sleeps in slices
        /// so that an abort on the parent can end the wait early.
        /// </summary>
        public class Sleep : Function
        {
            public Sleep() : base( "Sleep", Value.Types.Void )
            {
            }
            
            public override int ArgumentCount { get { return 1; } }
            
            public override Value GetValue( EvaluatorStack stack )
            {
                // A zero or negative count skips the loop entirely, so the function returns at
                // once without sleeping.
                int toWaitFor = stack.PopInt().Value;
                while( toWaitFor > 0 )
                {
                    // Each slice is capped at 100 ms. For example, 250 sleeps 100, then 100, then
                    // the remaining 50, after which toWaitFor reaches 0 and the loop ends.
                    int next = 100;
                    if( next > toWaitFor )
                        next = toWaitFor;
                    toWaitFor -= next;
                    System.Threading.Thread.Sleep( next );
                    // The abort check runs after each slice, so an abort is noticed within about
                    // 100 ms. Even an already aborted run still sleeps one slice before it breaks
                    // out.
                    if( stack.Parent.IsAbort() )
                        break;
                }
                // Returns a Void value to match the Value.Types.Void result given to the base
                // constructor.
                return new Void();
            }

    		/// <summary>
    		/// The result entry has an empty name and description, and its type is Void, taken from
    		/// Type.
    		/// </summary>
    		public override FunctionDescription Description
			{
				get
				{
                    return new FunctionDescription(
                            this,
                            "Sleep in the current thread for the given time.",
                            new List<FunctionDescription.Parameter> {
                                new FunctionDescription.Parameter( "millisecondsTimeout", Value.Types.Int, "wait timeout time in milliseconds" )
                            },
                            new FunctionDescription.Parameter( "", Type, "" )
						);
				}
			}
        }
        
        public class Now : Function // returns the current local time
        {
            public Now() : base( "Now", Value.Types.DateTime )
            {
            }
            
            /// <summary>
            /// Reports true for IsConstant even though GetValue reads the clock on each call.
            /// </summary>
            public override bool IsConstant()
            {
            	return true;
            }
            
            public override Value GetValue( EvaluatorStack stack )
            {
                // The System prefix is needed because, inside namespace Scripting, DateTime names
                // the script wrapper type that this line constructs.
                return new DateTime( System.DateTime.Now );
            }

    		/// <summary>
    		/// The parameter list is passed as null, since the function takes no arguments.
    		/// </summary>
    		public override FunctionDescription Description
			{
				get
				{
                    return new FunctionDescription(
                            this,
                            "Returns the current date and time.",
                            null,
                            new FunctionDescription.Parameter( "nowDateTime", Type, "the current date and time" )
						);
				}
			}
        }

		/// <summary>
		/// Returns the span between two DateTime arguments, computed by the first argument's Minus
		/// method.
		/// </summary>
		public class SubtractDateTimes : Function
        {
            public SubtractDateTimes() : base( "SubtractDateTimes", Value.Types.TimeSpan )
            {
            }
            
            /// <summary>
            /// Two, matching the two PopDateTime calls in GetValue; change both together.
            /// </summary>
            public override int ArgumentCount { get { return 2; } }
            
            public override Value GetValue( EvaluatorStack stack )
            {
            	// The stack returns values last-in first-out, so the second argument comes off
            	// first. Swapping these two pops would compute dateTime2.Minus(dateTime1) instead.
            	DateTime dateTime2 = stack.PopDateTime();
            	DateTime dateTime1 = stack.PopDateTime();
            	return dateTime1.Minus( dateTime2 );
            }

    		public override FunctionDescription Description
			{
				get
				{
                    // The parameters are listed in call order (dateTime1, then dateTime2), which
                    // is the reverse of the order GetValue pops them.
                    return new FunctionDescription(
                            this,
                            "Calculate the time span between dateTime1 and dateTime2.",
                            new List<FunctionDescription.Parameter> {
                                new FunctionDescription.Parameter( "dateTime1", Value.Types.DateTime, "dateTime1" ),
                                new FunctionDescription.Parameter( "dateTime2", Value.Types.DateTime, "dateTime2" )
                            },
                            new FunctionDescription.Parameter( "timeSpan", Type, "dateTime1 - dateTime2" )
						);
				}
			}
        }

		/// <summary>
		/// Extracts the year component of a DateTime argument as an Int. The getter classes that
		/// follow use the same pattern for other components.
		/// </summary>
		public class GetDateTimeYear : Function
        {
            public GetDateTimeYear() : base( "GetDateTimeYear", Value.Types.Int )
            {
            }
            
            public override int ArgumentCount { get { return 1; } }
            
            public override Value GetValue( EvaluatorStack stack )
            {
            	// Pops the wrapper, unwraps it through Value and puts System.DateTime.Year, which
            	// ranges from 1 to 9999, into a new Int.
            	return new Int( stack.PopDateTime().Value.Year );
            }

    		/// <summary>
    		/// Lists one DateTime parameter to match an ArgumentCount of 1; keep the list and the
    		/// count in step.
    		/// </summary>
    		public override FunctionDescription Description
			{
				get
				{
                    return new FunctionDescription(
                            this,
                            "Get the year from the given datetime.",
                            new List<FunctionDescription.Parameter> {
                                new FunctionDescription.Parameter( "dateTime", Value.Types.DateTime, "the dateTime" )
                            },
                            new FunctionDescription.Parameter( "year", Type, "the dateTime's year" )
						);
				}
			}
        }

		/// <summary>
		/// Extracts the month component of a DateTime argument as an Int.
		/// </summary>
		public class GetDateTimeMonth : Function
        {
            public GetDateTimeMonth() : base( "GetDateTimeMonth", Value.Types.Int )
            {
            }
            
            public override int ArgumentCount { get { return 1; } }
            
            public override Value GetValue( EvaluatorStack stack )
            {
            	// Month is 1-based, so results run from 1 to 12, not from 0 to 11.
            	return new Int( stack.PopDateTime().Value.Month );
            }

    		public override FunctionDescription Description
			{
				get
				{
                    return new FunctionDescription(
                            this,
                            "Get the month from the given datetime.",
                            new List<FunctionDescription.Parameter> {
                                new FunctionDescription.Parameter( "dateTime", Value.Types.DateTime, "the dateTime" )
                            },
                            new FunctionDescription.Parameter( "month", Type, "the dateTime's month" )
						);
				}
			}
        }

		/// <summary>
		/// Extracts the day component of a DateTime argument as an Int.
		/// </summary>
		public class GetDateTimeDay : Function
        {
            public GetDateTimeDay() : base( "GetDateTimeDay", Value.Types.Int )
            {
            }
            
            public override int ArgumentCount { get { return 1; } }
            
            public override Value GetValue( EvaluatorStack stack )
            {
            	// This is the day of the month, 1 to 31, not the day of the week or of the year.
            	return new Int( stack.PopDateTime().Value.Day );
            }

    		public override FunctionDescription Description
			{
				get
				{
                    return new FunctionDescription(
                            this,
                            "Get the day from the given datetime.",
                            new List<FunctionDescription.Parameter> {
                                new FunctionDescription.Parameter( "dateTime", Value.Types.DateTime, "the dateTime" )
                            },
                            new FunctionDescription.Parameter( "day", Type, "the dateTime's day" )
						);
				}
			}
        }

		/// <summary>
		/// Extracts the hour component of a DateTime argument as an Int.
		/// </summary>
		public class GetDateTimeHour : Function
        {
            public GetDateTimeHour() : base( "GetDateTimeHour", Value.Types.Int )
            {
            }
            
            public override int ArgumentCount { get { return 1; } }
            
            public override Value GetValue( EvaluatorStack stack )
            {
            	// Hour on the 24-hour clock, 0 to 23, with no AM/PM split.
            	return new Int( stack.PopDateTime().Value.Hour );
            }

    		public override FunctionDescription Description
			{
				get
				{
                    return new FunctionDescription(
                            this,
                            "Get the hour from the given datetime.",
                            new List<FunctionDescription.Parameter> {
                                new FunctionDescription.Parameter( "dateTime", Value.Types.DateTime, "the dateTime" )
                            },
                            new FunctionDescription.Parameter( "hour", Type, "the dateTime's hour" )
						);
				}
			}
        }

		/// <summary>
		/// Extracts the minute component of a DateTime argument as an Int.
		/// </summary>
		public class GetDateTimeMinute : Function
        {
            public GetDateTimeMinute() : base( "GetDateTimeMinute", Value.Types.Int )
            {
            }
            
            public override int ArgumentCount { get { return 1; } }
            
            public override Value GetValue( EvaluatorStack stack )
            {
            	// Minute within the hour, 0 to 59.
            	return new Int( stack.PopDateTime().Value.Minute );
            }

    		public override FunctionDescription Description
			{
				get
				{
                    return new FunctionDescription(
                            this,
                            "Get the minute from the given datetime.",
                            new List<FunctionDescription.Parameter> {
                                new FunctionDescription.Parameter( "dateTime", Value.Types.DateTime, "the dateTime" )
                            },
                            new FunctionDescription.Parameter( "minute", Type, "the dateTime's minute" )
						);
				}
			}
        }

		/// <summary>
		/// Extracts the second component of a DateTime argument as an Int.
		/// </summary>
		public class GetDateTimeSecond : Function
        {
            public GetDateTimeSecond() : base( "GetDateTimeSecond", Value.Types.Int )
            {
            }
            
            public override int ArgumentCount { get { return 1; } }
            
            public override Value GetValue( EvaluatorStack stack )
            {
            	// Whole second within the minute, 0 to 59; the fraction is dropped and is
            	// available through GetDateTimeMillisecond.
            	return new Int( stack.PopDateTime().Value.Second );
            }

    		public override FunctionDescription Description
			{
				get
				{
                    return new FunctionDescription(
                            this,
                            "Get the second from the given datetime.",
                            new List<FunctionDescription.Parameter> {
                                new FunctionDescription.Parameter( "dateTime", Value.Types.DateTime, "the dateTime" )
                            },
                            new FunctionDescription.Parameter( "second", Type, "the dateTime's second" )
						);
				}
			}
        }

		/// <summary>
		/// Extracts the millisecond component of a DateTime argument as an Int.
		/// </summary>
		public class GetDateTimeMillisecond : Function
        {
            public GetDateTimeMillisecond() : base( "GetDateTimeMillisecond", Value.Types.Int )
            {
            }
            
            public override int ArgumentCount { get { return 1; } }
            
            public override Value GetValue( EvaluatorStack stack )
            {
            	// Only the millisecond part of the time, 0 to 999, not a running total. For
            	// example, 12:00:01.250 gives 250.
            	return new Int( stack.PopDateTime().Value.Millisecond );
            }

    		public override FunctionDescription Description
			{
				get
				{
                    return new FunctionDescription(
                            this,
                            "Get the milliseconds component from the given datetime.",
                            new List<FunctionDescription.Parameter> {
                                new FunctionDescription.Parameter( "dateTime", Value.Types.DateTime, "the dateTime" )
                            },
                            new FunctionDescription.Parameter( "millisecond", Type, "the dateTime's milliseconds component" )
						);
				}
			}
        }

		/// <summary>
		/// Converts a TimeSpan argument to its length in milliseconds as a Double.
		/// </summary>
		public class GetTimeSpanTotalMilliseconds : Function
        {
            public GetTimeSpanTotalMilliseconds() : base( "GetTimeSpanTotalMilliseconds", Value.Types.Double )
            {
            }
            
            public override int ArgumentCount { get { return 1; } }
            
            public override Value GetValue( EvaluatorStack stack )
            {
            	// TotalMilliseconds counts the whole span with any fraction as a double, so 1.5
            	// seconds gives 1500.0, and a negative span gives a negative result. The value is
            	// wrapped in Double to match Value.Types.Double.
            	return new Double( stack.PopTimeSpan().Value.TotalMilliseconds );
            }

    		public override FunctionDescription Description
			{
				get
				{
                    // Unlike the DateTime getters, the single parameter here has type TimeSpan, so
                    // a DateTime argument does not fit this description.
                    return new FunctionDescription(
                            this,
                            "Get the total milliseconds from the given timespan.",
                            new List<FunctionDescription.Parameter> {
                                new FunctionDescription.Parameter( "timespan", Value.Types.TimeSpan, "the timeSpan" )
                            },
                            new FunctionDescription.Parameter( "totalMilliseconds", Type, "the timeSpan's total milliseconds value" )
						);
				}
			}
        }
    }
}
