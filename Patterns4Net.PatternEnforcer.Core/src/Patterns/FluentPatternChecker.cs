/*
 * Provides a fluent vocabulary for describing checks on a pattern instance; each registration call
 * only appends an entry to one of five private lists. Type and method selectors store two
 * functions that take the pattern: one picks the Cecil member to inspect, the other builds the
 * checker for it. Both are evaluated only when the pattern is checked. `TypeMethodsSelector` wraps
 * a method check in a `TypeMethodsChecker` applied to the selected type. `If` creates a nested
 * checker whose registrations run only while its predicate holds. The sealed `Check` runs the
 * lists in a fixed order: pattern checks, related-pattern checks, type checks, method checks, then
 * conditional checks. Finally it calls the virtual hook, all feeding one `CheckerResultBuilder`.
 */
using System;
using System.Collections.Generic;
using Mono.Cecil;
using Patterns4Net.Attributes;
using Patterns4Net.PatternEnforcer.Core.ClassCheckers;

namespace Patterns4Net.PatternEnforcer.Core.Patterns
{
    public class FluentPatternChecker<TPattern> : PatternCheckerBase<TPattern>
        where TPattern : class, IPattern
    {
        #region Inner classes

        /// <summary>
        /// Pairs a predicate with a fresh nested `FluentPatternChecker`, which receives the same
        /// pattern when the predicate is true.
        /// </summary>
        public class ConditionalChecker
        {
            private readonly Func<TPattern, bool> predicate;

            public ConditionalChecker(Func<TPattern, bool> predicate, FluentPatternChecker<TPattern> checker)
            {
                this.predicate = predicate;
                Checker = checker;
            }

            public FluentPatternChecker<TPattern> Checker { get; private set; }

            public bool IsConditionTrue(TPattern pattern)
            {
                return predicate(pattern);
            }
        }

        /// <summary>
        /// `TThis` is the concrete selector type, so chained calls keep returning it. Every `Check`
        /// and `Checker` overload funnels into the abstract `Checker(Func&lt;TPattern,
        /// IChecker&lt;TMember&gt;&gt;)`, which subclasses implement by appending to the parent's
        /// lists.
        /// </summary>
        public abstract class Selector<TMember, TThis>
            where TMember : class, IMemberDefinition
            where TThis : class
        {
            protected Selector(FluentPatternChecker<TPattern> parent, Func<TPattern, TMember> getTypeToBeChecked)
            {
                Parent = parent;
                GetTypeToBeChecked = getTypeToBeChecked;
            }

            protected FluentPatternChecker<TPattern> Parent { get; private set; }

            protected Func<TPattern, TMember> GetTypeToBeChecked { get; private set; }

            public TThis Check(Func<TMember, bool> check, Func<TMember, string> error)
            {
                // The factory ignores the pattern; a new `LambdaChecker` is built each time the
                // owning pattern is checked.
                return Checker(x => new LambdaChecker<TMember>(check, error));
            }

            public TThis Check(Func<TPattern, TMember, bool> check, Func<TPattern, TMember, string> error)
            {
                // The pattern is captured when the factory runs at check time, so both lambdas see
                // the same pattern together with the member.
                return Checker(pattern =>
                                   new LambdaChecker<TMember>(member => check(pattern, member),
                                                              (member) => error(pattern, member)));
            }

            public TThis Check(Func<TMember, bool> check, Func<TPattern, TMember, string> error)
            {
                return Checker(pattern => new LambdaChecker<TMember>(check, (member) => error(pattern, member)));
            }

            public TThis Check(Func<TPattern, TMember, bool> check, Func<TMember, string> error)
            {
                return Checker(pattern => new LambdaChecker<TMember>(member => check(pattern, member), error));
            }

            public TThis Checker<TChecker>() where TChecker : IChecker<TMember>, new()
            {
                // The checker is created once here, at registration, and the same instance is
                // reused for every pattern checked.
                var checker = new TChecker();
                return Checker(x => checker);
            }

            public TThis Checker(IChecker<TMember> checker)
            {
                return Checker(pattern => checker);
            }

            public abstract TThis Checker(Func<TPattern, IChecker<TMember>> createChecker);
        }

        public class MethodSelector : Selector<MethodDefinition, MethodSelector>
        {
            public MethodSelector(FluentPatternChecker<TPattern> parent,
                                       Func<TPattern, MethodDefinition> getTypeToBeChecked)
                :
                    base(parent, getTypeToBeChecked)
            {
            }

            /// <summary>
            /// Appends to the parent's method list, which runs after the type checks. Returning
            /// `this` allows further checks on the same method.
            /// </summary>
            public override MethodSelector Checker(Func<TPattern, IChecker<MethodDefinition>> createChecker)
            {
                var methodChecker = new MemberChecker<MethodDefinition>(GetTypeToBeChecked, createChecker);
                Parent.methodCheckers.Add(methodChecker);
                return this;
            }
        }

        public class TypeSelector : Selector<TypeDefinition, TypeSelector>
        {
            public  TypeSelector(FluentPatternChecker<TPattern> parent,
                                              Func<TPattern, TypeDefinition> getTypeToBeChecked)
                :
                    base(parent, getTypeToBeChecked)
            {
            }

            /// <summary>
            /// These overloads differ only in the filter; the parameterless one selects every
            /// method of the type.
            /// </summary>
            public TypeMethodsSelector Methods(Func<TPattern, MethodDefinition, bool> selector)
            {
                return new TypeMethodsSelector(Parent, GetTypeToBeChecked, selector);
            }

            public TypeMethodsSelector Methods(Func<MethodDefinition, bool> selector)
            {
                return new TypeMethodsSelector(Parent, GetTypeToBeChecked, (pattern, method) => selector(method));
            }

            public TypeMethodsSelector Methods()
            {
                return new TypeMethodsSelector(Parent, GetTypeToBeChecked, (pattern, method) => true);
            }

            /// <summary>
            /// Appends to the parent's type list, alongside any method checks registered through
            /// `Methods`.
            /// </summary>
            public override TypeSelector Checker(Func<TPattern, IChecker<TypeDefinition>> createChecker)
            {
                var typeChecker = new MemberChecker<TypeDefinition>(GetTypeToBeChecked, createChecker);
                Parent.typeCheckers.Add(typeChecker);
                return this;
            }
        }

        /// <summary>
        /// Method checks registered here are stored as type-level entries in `parent.typeCheckers`.
        /// They therefore run in the type phase, not with `Method(...)` checks, and each call adds
        /// a separate entry.
        /// </summary>
        public class TypeMethodsSelector
        {
            private readonly FluentPatternChecker<TPattern> parent;
            private readonly Func<TPattern, TypeDefinition> getTypeToBeChecked;
            private readonly Func<TPattern, MethodDefinition, bool> selector;

            public TypeMethodsSelector(FluentPatternChecker<TPattern> parent, Func<TPattern, TypeDefinition> getTypeToBeChecked, Func<TPattern, MethodDefinition, bool> selector)
            {
                this.parent = parent;
                this.getTypeToBeChecked = getTypeToBeChecked;
                this.selector = selector;
            }

            public TypeMethodsSelector Check(Func<MethodDefinition, bool> check, Func<MethodDefinition, string> error)
            {
                // A single `LambdaChecker` is built now and shared by every later check run.
                return Checker(new LambdaChecker<MethodDefinition>(check, error));
            }

            public TypeMethodsSelector Check(Func<TPattern, MethodDefinition, bool> check, Func<TPattern, MethodDefinition, string> error)
            {
                // The filter and both lambdas close over the pattern supplied when the type
                // entry's factory runs.
                parent.typeCheckers.Add( new MemberChecker<TypeDefinition>(getTypeToBeChecked, pattern =>
                                                                                    new TypeMethodsChecker(
                                                                                                           method => selector(pattern, method),
                                                                                                           new LambdaChecker<MethodDefinition>(method => check(pattern, method), method => error(pattern, method)))));
                return this;
            }

            public TypeMethodsSelector Check(Func<MethodDefinition, bool> check, Func<TPattern, MethodDefinition, string> error)
            {
                parent.typeCheckers.Add( new MemberChecker<TypeDefinition>(getTypeToBeChecked, pattern =>
                                                                                    new TypeMethodsChecker(
                                                                                                           method => selector(pattern, method),
                                                                                                           new LambdaChecker<MethodDefinition>(check, method => error(pattern, method)))));
                return this;
            }

            public TypeMethodsSelector Check(Func<TPattern, MethodDefinition, bool> check, Func<MethodDefinition,  string> error)
            {
                parent.typeCheckers.Add( new MemberChecker<TypeDefinition>(getTypeToBeChecked, pattern =>
                                                                                    new TypeMethodsChecker(
                                                                                                           method => selector(pattern, method),
                                                                                                           new LambdaChecker<MethodDefinition>(method => check(pattern, method), error))));
                return this;
            }

            public TypeMethodsSelector Checker<TChecker>() where TChecker : IChecker<MethodDefinition>, new()
            {
                // `TChecker` is instantiated once and shared across all patterns.
                return Checker(new TChecker());
            }

            public TypeMethodsSelector Checker(IChecker<MethodDefinition> checker)
            {
                parent.typeCheckers.Add(new MemberChecker<TypeDefinition>(getTypeToBeChecked,
                                                             pattern => new TypeMethodsChecker(method => selector(pattern, method), checker)));
                return this;
            }
        }

        /// <summary>
        /// Holds the member-selecting function and the checker factory. The second constructor
        /// turns a fixed checker into a factory that ignores the pattern.
        /// </summary>
        public class MemberChecker<TMember>
            where TMember : class, IMemberDefinition
        {
            private readonly Func<TPattern, TMember> getTypeToBeChecked;
            private readonly Func<TPattern, IChecker<TMember>> createChecker;

            public MemberChecker(Func<TPattern, TMember> getTypeToBeChecked,
                                 Func<TPattern, IChecker<TMember>> createChecker)
            {
                this.getTypeToBeChecked = getTypeToBeChecked;
                this.createChecker = createChecker;
            }

            public MemberChecker(Func<TPattern, TMember> getTypeToBeChecked, IChecker<TMember> checker)
            {
                this.getTypeToBeChecked = getTypeToBeChecked;
                this.createChecker = x => checker;
            }

            public IChecker<TMember> CreateChecker(TPattern pattern)
            {
                return createChecker(pattern);
            }

            public TMember GetTypeToBeChecked(TPattern pattern)
            {
                return getTypeToBeChecked(pattern);
            }
        }

        /// <summary>
        /// Maps the checked pattern to a related `IPattern` and names the untyped checker to run on
        /// that related pattern.
        /// </summary>
        public class PatternSelectorAndChecker
        {
            public PatternSelectorAndChecker(Func<TPattern, IPattern> patternSelector, IChecker<IPattern> checker)
            {
                PatternSelector = patternSelector;
                Checker = checker;
            }

            public Func<TPattern, IPattern> PatternSelector { get; private set; }

            public IChecker<IPattern> Checker { get; private set; }
        }

        #endregion

        /// <summary>
        /// Protected, so instances come only from subclasses or from `If`.
        /// </summary>
        protected FluentPatternChecker()
        {
            
        }

        /// <summary>
        /// Returns the nested checker rather than `this`, so calls chained after `If` register
        /// under the condition, not on the outer checker.
        /// </summary>
        public FluentPatternChecker<TPattern> If(Func<TPattern, bool> predicate)
        {
            var checker = new FluentPatternChecker<TPattern>();
            var filteredChecker = new ConditionalChecker(predicate, checker);
            conditionalCheckers.Add(filteredChecker);
            return checker;
        }

        public TypeSelector Type(Func<TPattern, TypeDefinition> target)
        {
            return new TypeSelector(this, target);
        }

        public MethodSelector Method(Func<TPattern, MethodDefinition> target)
        {
            return new MethodSelector(this, target);
        }

        /// <summary>
        /// The check receives the whole pattern; its result joins the first group evaluated.
        /// </summary>
        public FluentPatternChecker<TPattern> Check(Func<TPattern, bool> check, Func<TPattern, string> error)
        {
            patternCheckers.Add(new LambdaChecker<TPattern>(check, error));
            return this;
        }

        /// <summary>
        /// The checker is constructed once at registration.
        /// </summary>
        public FluentPatternChecker<TPattern> Checker<TPatternChecker>(Func<TPattern, IPattern> patternSelector)
            where TPatternChecker : IChecker<IPattern>, new()
        {
            otherPatternCheckers.Add(new PatternSelectorAndChecker(patternSelector, new TPatternChecker()));
            return this;
        }

        public FluentPatternChecker<TPattern> Checker(Func<TPattern, IPattern> patternSelector, IChecker<IPattern> checker)
        {
            otherPatternCheckers.Add(new PatternSelectorAndChecker(patternSelector, checker));
            return this;
        }

        /// <summary>
        /// All registered results are added as children of one builder, in list order within each
        /// group.
        /// </summary>
        protected sealed override CheckerResult Check(TPattern pattern)
        {
            var builder = new CheckerResultBuilder();

            foreach (var checker in patternCheckers)
            {
                builder.AddChildResult(checker.Check(pattern));
            }

            foreach (var otherPatternChecker in otherPatternCheckers)
            {
                var checkerForOtherPattern = otherPatternChecker.Checker;
                // The related pattern is selected anew on every run and passed to the untyped
                // `Check`.
                var otherPattern = otherPatternChecker.PatternSelector(pattern);
                builder.AddChildResult(checkerForOtherPattern.Check(otherPattern));
            }

            foreach (var typeChecker in typeCheckers)
            {
                // The target is resolved before the checker is built, and both depend on the
                // current pattern.
                var type = typeChecker.GetTypeToBeChecked(pattern);
                var checker = typeChecker.CreateChecker(pattern);
                builder.AddChildResult(checker.Check(type));
            }

            foreach (var methodChecker in methodCheckers)
            {
                var method = methodChecker.GetTypeToBeChecked(pattern);
                var checker = methodChecker.CreateChecker(pattern);
                builder.AddChildResult(checker.Check(method));
            }

            foreach (var conditionalChecker in conditionalCheckers)
            {
                // The predicate is evaluated per pattern. When it is false, nothing from the
                // nested checker is added.
                if (conditionalChecker.IsConditionTrue(pattern))
                {
                    // This resolves to the nested checker's own sealed typed `Check`, so its whole
                    // sequence contributes a single child result.
                    builder.AddChildResult(conditionalChecker.Checker.Check(pattern));
                }
            }

            // The hook runs after every registered check and can add results to the same builder
            // before it is built.
            Check(pattern, builder);
            return builder.Build();
        }

        protected virtual void Check(TPattern pattern, CheckerResultBuilder result)
        {
        }

        /// <summary>
        /// Entries are only ever appended, so each fluent call adds one more check to every later
        /// run.
        /// </summary>
        private readonly IList<MemberChecker<TypeDefinition>> typeCheckers = new List<MemberChecker<TypeDefinition>>();
        private readonly IList<MemberChecker<MethodDefinition>> methodCheckers = new List<MemberChecker<MethodDefinition>>();
        private readonly IList<IChecker<TPattern>> patternCheckers = new List<IChecker<TPattern>>();
        private readonly IList<PatternSelectorAndChecker> otherPatternCheckers = new List<PatternSelectorAndChecker>();
        private readonly IList<ConditionalChecker> conditionalCheckers = new List<ConditionalChecker>();
    }
}
