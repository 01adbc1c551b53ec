/*
 * Tests the UTIL state machine, the static DependencyService feeding HashCypher, and RSA signature
 * checks. The state-machine tests drive a small Machine whose states log every exit, action, enter
 * and state change into Ctx.Trace, and each test compares that log with the expected order.
 */
using System.Security.Cryptography;
using UTIL.Crypto.Hashing;
using UTIL.Cypher;
using UTIL.Cypher.Hashing;
using UTIL.StateMachine;
using HashAlgorithm = UTIL.Cypher.Hashing.HashAlgorithm;
using DS = UTIL.DependencyService.DependencyService;

[assembly: CollectionBehavior(DisableTestParallelization = true)] // DependencyService is static

namespace Base.Tests;

public class StateMachineTests
{
    /// <summary>
    /// Allowed feeds transition conditions; Machine is set by the Machine constructor so a state's
    /// Enter can fire a further trigger.
    /// </summary>
    public class Ctx
    {
        public List<string> Trace = new();
        public bool Allowed;
        public Machine Machine;
    }

    /// <summary>
    /// Transitions come from the public Outgoing array, so a test can wire states to each other
    /// after constructing them all.
    /// </summary>
    public class State : StateBase<Ctx>
    {
        private readonly string _name;
        public Transition<Ctx>[] Outgoing = new Transition<Ctx>[0];
        public object RaiseOnEnter;
        public State(string name) => _name = name;
        protected override Transition<Ctx>[] Transitions => Outgoing;
        public override void Enter(Ctx c) { c.Trace.Add("enter " + _name); if (RaiseOnEnter != null) c.Machine.Fire(RaiseOnEnter); }
        public override void Exit(Ctx c) => c.Trace.Add("exit " + _name);
        public override string ToString() => _name;
    }

    public class Machine : StateMachineBase<Ctx>
    {
        private readonly Ctx _ctx;
        public Machine(StateBase<Ctx> initial, Ctx ctx) : base(initial) { _ctx = ctx; ctx.Machine = this; }
        protected override Ctx Context => _ctx;
        public StateBase<Ctx> Active => ActiveState;
        /// <summary>
        /// A trigger is set and then processed at once, so each call runs a whole transition chain.
        /// </summary>
        public void Fire(object trigger) { SetTrigger(trigger); ProcessTrigger(); }
        protected override void ActiveStateChanged(StateBase<Ctx> oldState, StateBase<Ctx> newState) => _ctx.Trace.Add($"changed {oldState}>{newState}");
    }

    [Fact]
    public void First_passing_transition_wins_and_runs_exit_action_enter_in_order()
    {
        var ctx = new Ctx();
        var idle = new State("idle");
        var running = new State("running");
        var refused = new State("refused");
        // Allowed is still false, so the first transition's condition fails and the second, with
        // no condition, is taken and runs its action.
        idle.Outgoing = new[]
        {
            new Transition<Ctx>(running, "start", c => c.Allowed),
            new Transition<Ctx>(refused, "start", null, c => c.Trace.Add("action")),
        };
        var machine = new Machine(idle, ctx);

        // No transition matches, so neither the state nor the trace changes.
        machine.Fire("unknown");
        Assert.Same(idle, machine.Active);
        Assert.Empty(ctx.Trace);

        machine.Fire("start");
        Assert.Same(refused, machine.Active);
        Assert.Equal(new[] { "exit idle", "action", "enter refused", "changed idle>refused" }, ctx.Trace);
    }

    [Fact]
    public void Inner_transition_skips_exit_and_enter_and_triggers_raised_in_enter_run_in_the_same_chain()
    {
        var ctx = new Ctx();
        var a = new State("a");
        var b = new State("b") { RaiseOnEnter = "next" };
        var c = new State("c");
        // The final true makes tick an inner transition: its action and the change notice a>a run,
        // but a is neither exited nor entered.
        a.Outgoing = new[] { new Transition<Ctx>(a, "tick", null, x => x.Trace.Add("tick"), true), new Transition<Ctx>(b, "go") };
        b.Outgoing = new[] { new Transition<Ctx>(c, "next") };
        var machine = new Machine(a, ctx);

        machine.Fire("tick");
        machine.Fire("go");

        Assert.Same(c, machine.Active);
        // b fires "next" from its Enter, yet "exit b" follows "changed a>b": the raised trigger
        // waits until the current transition finishes, then runs in the same Fire call.
        Assert.Equal(new[] { "tick", "changed a>a", "exit a", "enter b", "changed a>b", "exit b", "enter c", "changed b>c" }, ctx.Trace);
    }

    [Fact]
    public void A_throwing_condition_does_not_stop_later_triggers()
    {
        var ctx = new Ctx();
        var idle = new State("idle");
        var running = new State("running");
        idle.Outgoing = new[]
        {
            new Transition<Ctx>(running, "check", c => throw new InvalidOperationException("broken")),
            new Transition<Ctx>(running, "start"),
        };
        var machine = new Machine(idle, ctx);

        // The condition's exception reaches the caller, and the next trigger is still processed
        // normally.
        Assert.Throws<InvalidOperationException>(() => machine.Fire("check"));
        machine.Fire("start");

        Assert.Same(running, machine.Active);
    }
}

public class DependencyAndCipherTests
{
    public class Md5Engine : IMD5Engine
    {
        public byte[] ComputeHash(byte[] data) => MD5.HashData(data);
    }

    [Fact]
    public void HashCypher_uses_the_engine_registered_for_its_algorithm()
    {
        DS.UnregisterAll();
        // Starts from an empty registry; Assert.Same below shows that this registration makes Get
        // return one shared instance.
        DS.Register<IMD5Engine, Md5Engine>(true);

        var data = new byte[] { 1, 2, 3 };
        Assert.Equal(MD5.HashData(data), new HashCypher(HashAlgorithm.MD5).ComputeHash(data));
        Assert.Same(DS.Get<IMD5Engine>(), DS.Get<IMD5Engine>());
        // Registering a second engine for the same interface is refused.
        Assert.Throws<UnauthorizedAccessException>(() => DS.Register<IMD5Engine, Md5Engine>());
        DS.UnregisterAll();
        Assert.False(DS.AreDependenciesRegistered());
    }

    [Fact]
    public void VerifySignature_accepts_only_the_signed_data_with_the_matching_hash()
    {
        // A fresh 2048-bit key signs the data with SHA-256 and PKCS#1 padding, and the public key
        // is passed to VerifySignature as SubjectPublicKeyInfo bytes.
        using var rsa = RSA.Create(2048);
        var registerKey = new byte[] { 0x10, 0x20, 0x30, 0x40 };
        var publicKey = rsa.ExportSubjectPublicKeyInfo();
        var signature = rsa.SignData(registerKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);

        Assert.True(SignatureVerification.VerifySignature(signature, publicKey, registerKey, HashAlgorithm.SHA256));
        // Changing the last byte, or naming MD5 or CRC16 instead of SHA-256, makes verification
        // return false rather than throw.
        Assert.False(SignatureVerification.VerifySignature(signature, publicKey, new byte[] { 0x10, 0x20, 0x30, 0x41 }, HashAlgorithm.SHA256));
        Assert.False(SignatureVerification.VerifySignature(signature, publicKey, registerKey, HashAlgorithm.MD5));
        Assert.False(SignatureVerification.VerifySignature(signature, publicKey, registerKey, HashAlgorithm.CRC16));
    }
}
